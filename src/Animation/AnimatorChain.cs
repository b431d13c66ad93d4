/*
 * Plays a list of animators on an enemy one after another. Each Proceed call waits while the enemy
 * is still animating, then hands it the next animator, and reports Finished once the index has
 * passed the end.
 */
using System;
using System.Collections.Generic;
using Trashman.Character;

namespace Trashman.Animation
{
    public class AnimatorChain : Animator
    {
        int _next_id;
        List<Animator> _animators;
        
        public AnimatorChain(List<Animator> animators) 
        { 
            _next_id = 0;
            _animators = animators;
        }

        public AnimatorChain(Dictionary<string,object> description)
        {
            _next_id = 0;
            _animators = new List<Animator>();
            List<object> aList = description["animators"] as List<object>;
            foreach (object item in aList)
            {
                _animators.Add(AnimatorFactory.GetNewAnimator(item as Dictionary<string,object>));
            }
        }

        protected override Status Proceed(Enemy enemy)
        { 
            if (enemy.JustAnimating)
            {
                return Status.InProgress;
            }

            if (_next_id < _animators.Count)
            {
                // The post-increment is never undone, so once the chain has finished, a second run
                // reports Finished at once.
                enemy.Animate(_animators[_next_id++]);
                return Status.InProgress;
            }
            return Status.Finished;
        }

    }
}
