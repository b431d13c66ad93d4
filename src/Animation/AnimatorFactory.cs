/*
 * Maps animator names to new Animator instances, from either a bare name with built-in settings or
 * a parsed description dictionary that the chosen animator reads itself. An unknown name raises
 * AnimatorDoesNotExistedException.
 */
namespace Trashman.Animation
{
    using System;
    using System.Collections.Generic;
    using Trashman.Collision;
    using Trashman.Character;
    using Trashman.Common;

    public static class AnimatorFactory
    {
        /// <summary>
        /// Each call builds a new instance, so callers never share animator state. The Walk entries
        /// fix walk speed 0.2, animation speed 1 and frame 20, and only the direction differs. Any
        /// name not listed throws instead of returning null.
        /// </summary>
        public static Animator GetNewAnimator(string animatorName)
        {
            switch(animatorName)
            {
                case "Appear":
                    return new Appear();
                case "JumpOut":
                    return new JumpOut();
                case "JumpOutRight":
                    return new JumpOut(Direction.Right);
                case "JumpOutLeft":
                    return new JumpOut(Direction.Left);
                case "ZoomOut":
                    return new ZoomOut();
                case "FlyingPodFlyOut":
                    return new FlyingPodFlyOut();
                case "WalkLeft":
                    return new Walk(Direction.Left, walkSpeed:0.2f, animationSpeed:1f, frame:20);
                case "WalkRight":
                    return new Walk(Direction.Right, walkSpeed:0.2f, animationSpeed:1f, frame:20);
                default:
                    throw new AnimatorDoesNotExistedException(animatorName);
            }
        }

        /// <summary>
        /// Only the "name" entry is read here; the constructor of the chosen animator interprets
        /// the rest of the dictionary. AnimatorChain receives the same dictionary, so nested
        /// descriptions pass through this factory's types.
        /// </summary>
        public static Animator GetNewAnimator(Dictionary<string, object> description)
        {
            // A missing "name" key throws KeyNotFoundException. A non-string value becomes null
            // through "as", falls to default, and throws with a null message.
            string animatorName = description["name"] as string;
            switch (animatorName)
            {
                case "AnimatorChain":
                    return new AnimatorChain(description);
                case "Appear":
                    return new Appear(description);
                case "JumpOut":
                    return new JumpOut(description);
                case "JumpTo":
                    return new JumpTo(description);
                case "MoveTo":
                    return new MoveTo(description);
                case "TurnTo":
                    return new TurnTo(description);
                case "Wait":
                    return new Wait(description);
                case "Walk":
                    return new Walk(description);
                default:
                    throw new AnimatorDoesNotExistedException(animatorName);
            }

        }

        /// <summary>
        /// Carries the unknown animator name as its message.
        /// </summary>
        public class AnimatorDoesNotExistedException : Exception
        {
            public AnimatorDoesNotExistedException(string Name)
                :base(Name)
            { }
        }
    }
}
