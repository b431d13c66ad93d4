/*
 * Keeps the level's collision rectangles in four shared shape collections: static level geometry,
 * rectangles added at run time, moveable objects, and blockers tested only for the player. Callers
 * load the level through SetStaticRectangle, add or remove rectangles as objects come and go, call
 * Update so moving rectangles stay sorted, and test shapes through the CollideAgainst family,
 * which runs a shape against each non-empty collection in turn. All collections share one sort
 * axis that every collision call passes in, so each collection must stay sorted along it.
 * LastCollisionAxisAlignedRectangles gathers the rectangles hit in all collections into the static
 * collection's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlatRedBall.Math.Geometry;
using FlatRedBall.Math;

namespace Trashman.Collision
{
    public static class CollisionData
    {
        /// <summary>
        /// Moves the hit rectangles of the other three collections into the static collection's
        /// list and empties theirs, so a single list is returned. Example: with 2 hits in the
        /// dynamic list, 1 in the moveable list and 3 already in the static list, the result holds
        /// 6 and the two source lists become empty, so reading it again adds nothing from them
        /// until new collisions fill them.
        /// </summary>
        public static List<AxisAlignedRectangle> LastCollisionAxisAlignedRectangles
        {
            get
            {
                if (mDynamicAddedSC.LastCollisionAxisAlignedRectangles.Count > 0)
                {
                    mAxisBasedStaticSC.LastCollisionAxisAlignedRectangles.AddRange(mDynamicAddedSC.LastCollisionAxisAlignedRectangles);
                    mDynamicAddedSC.LastCollisionAxisAlignedRectangles.Clear();
                }
                if (mMoveableSC.LastCollisionAxisAlignedRectangles.Count > 0)
                {
                    mAxisBasedStaticSC.LastCollisionAxisAlignedRectangles.AddRange(mMoveableSC.LastCollisionAxisAlignedRectangles);
                    mMoveableSC.LastCollisionAxisAlignedRectangles.Clear();
                }
                if (mPlayerBlockerSC.LastCollisionAxisAlignedRectangles.Count > 0)
                {
                    mAxisBasedStaticSC.LastCollisionAxisAlignedRectangles.AddRange(mPlayerBlockerSC.LastCollisionAxisAlignedRectangles);
                    mPlayerBlockerSC.LastCollisionAxisAlignedRectangles.Clear();
                }

                return mAxisBasedStaticSC.LastCollisionAxisAlignedRectangles;
            }
        }

        public static bool CollideAgainst(AxisAlignedRectangle rectangle)
        {
            return CollideAgainst(rectangle, false);
        }

        /// <summary>
        /// Uses |= rather than ||, so every non-empty collection is still tested after a hit and
        /// the result is true if any one collided. Player blockers join the test only when isPlayer
        /// is true. The shared axis is passed so each call matches the order the collections were
        /// sorted in.
        /// </summary>
        public static bool CollideAgainst(AxisAlignedRectangle rectangle, bool isPlayer)
        {
            bool collided = false;

            if (mDynamicAddedSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mDynamicAddedSC.CollideShapeAgainstThis(rectangle, true, mSortingAxis);
            }
            if (mMoveableSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mMoveableSC.CollideShapeAgainstThis(rectangle, true, mSortingAxis);
            }
            if (mAxisBasedStaticSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mAxisBasedStaticSC.CollideShapeAgainstThis(rectangle, true, mSortingAxis);
            }
            if (isPlayer && mPlayerBlockerSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mPlayerBlockerSC.CollideShapeAgainstThis(rectangle, true, mSortingAxis);
            }

            return collided;
        }

        public static bool CollideAgainst(Polygon polygon)
        {
            return CollideAgainst(polygon, false);
        }

        /// <summary>
        /// Gates on the rectangle count because the collections only ever receive rectangles
        /// through this class; a collection with no rectangles is skipped.
        /// </summary>
        public static bool CollideAgainst(Polygon polygon, bool isPlayer)
        {
            bool collided = false;

            if (mDynamicAddedSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mDynamicAddedSC.CollideShapeAgainstThis(polygon, true, mSortingAxis);
            }
            if (mMoveableSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mMoveableSC.CollideShapeAgainstThis(polygon, true, mSortingAxis);
            }
            if (mAxisBasedStaticSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mAxisBasedStaticSC.CollideShapeAgainstThis(polygon, true, mSortingAxis);
            }
            if (isPlayer && mPlayerBlockerSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mPlayerBlockerSC.CollideShapeAgainstThis(polygon, true, mSortingAxis);
            }

            return collided;
        }

        public static bool CollideAgainstMove(AxisAlignedRectangle rectangle, float rectangleMass, float thisMass)
        {
            return CollideAgainstMove(rectangle, rectangleMass, thisMass, false);
        }

        /// <summary>
        /// Each collection that is hit moves the shapes according to the two masses, and since all
        /// collections are tested, a rectangle touching several is pushed by each in turn: dynamic,
        /// moveable, static, then player blockers.
        /// </summary>
        public static bool CollideAgainstMove(AxisAlignedRectangle rectangle, float rectangleMass, float thisMass, bool isPlayer)
        {
            bool collided = false;

            if (mDynamicAddedSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mDynamicAddedSC.CollideShapeAgainstThisMove(rectangle, rectangleMass, thisMass, true, mSortingAxis);
            }
            if (mMoveableSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mMoveableSC.CollideShapeAgainstThisMove(rectangle, rectangleMass, thisMass, true, mSortingAxis);
            }
            if (mAxisBasedStaticSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mAxisBasedStaticSC.CollideShapeAgainstThisMove(rectangle, rectangleMass, thisMass, true, mSortingAxis);
            }
            if (isPlayer && mPlayerBlockerSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mPlayerBlockerSC.CollideShapeAgainstThisMove(rectangle, rectangleMass, thisMass, true, mSortingAxis);
            }

            return collided;
        }

        /// <summary>
        /// Has no isPlayer parameter, so player blockers never take part in polygon move
        /// collisions.
        /// </summary>
        public static bool CollideAgainstMove(Polygon polygon, float polygonMass, float thisMass)
        {
            bool collided = false;

            if (mDynamicAddedSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mDynamicAddedSC.CollideShapeAgainstThisMove(polygon, polygonMass, thisMass, true, mSortingAxis);
            }
            if (mMoveableSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mMoveableSC.CollideShapeAgainstThisMove(polygon, polygonMass, thisMass, true, mSortingAxis);
            }
            if (mAxisBasedStaticSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mAxisBasedStaticSC.CollideShapeAgainstThisMove(polygon, polygonMass, thisMass, true, mSortingAxis);
            }

            return collided;
        }

        /// <summary>
        /// Player blockers are never tested here, for the player or anyone else; elasticity is
        /// passed unchanged to each collection.
        /// </summary>
        public static bool CollideAgainstBounce(AxisAlignedRectangle rectangle, float rectangleMass, float thisMass, float elasticity)
        {
            bool collided = false;

            if (mDynamicAddedSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mDynamicAddedSC.CollideShapeAgainstThisBounce(rectangle, rectangleMass, thisMass, elasticity, true, mSortingAxis);
            }
            if (mMoveableSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mMoveableSC.CollideShapeAgainstThisBounce(rectangle, rectangleMass, thisMass, elasticity, true, mSortingAxis);
            }
            if (mAxisBasedStaticSC.AxisAlignedRectangles.Count > 0)
            {
                collided |= mAxisBasedStaticSC.CollideShapeAgainstThisBounce(rectangle, rectangleMass, thisMass, elasticity, true, mSortingAxis);
            }

            return collided;
        }

        /// <summary>
        /// Radii are recomputed and the whole collection re-sorted on every add, so the new
        /// rectangle is in place for the next axis-based test; each add costs a full sort.
        /// </summary>
        public static void AddRectangle(AxisAlignedRectangle rectangleToAdd)
        {
            mDynamicAddedSC.AxisAlignedRectangles.Add(rectangleToAdd);
            mDynamicAddedSC.CalculateAllMaxRadii();
            mDynamicAddedSC.SortAscending(mSortingAxis);
        }

        /// <summary>
        /// Not sorted here: moveable rectangles change position, so Update re-sorts this
        /// collection, and it must run before collision tests rely on the new rectangle's order.
        /// </summary>
        public static void AddMoveableObject(AxisAlignedRectangle rectangleToAdd)
        {
            mMoveableSC.AxisAlignedRectangles.Add(rectangleToAdd);
            mMoveableSC.CalculateAllMaxRadii();
        }

        public static void AddPlayerBlocker(AxisAlignedRectangle rectangleToAdd)
        {
            mPlayerBlockerSC.AxisAlignedRectangles.Add(rectangleToAdd);
            mPlayerBlockerSC.CalculateAllMaxRadii();
            mPlayerBlockerSC.SortAscending(mSortingAxis);
        }

        /// <summary>
        /// Searches dynamic, moveable, static, then player blockers, removes the rectangle from the
        /// first collection holding it and stops; a rectangle found nowhere changes nothing.
        /// Removal keeps the remaining order, so only radii are recomputed, not the sort.
        /// </summary>
        public static void RemoveRectangle(AxisAlignedRectangle rectangleToRemove)
        {
            if (mDynamicAddedSC.AxisAlignedRectangles.Contains(rectangleToRemove))
            {
                mDynamicAddedSC.AxisAlignedRectangles.Remove(rectangleToRemove);
                mDynamicAddedSC.CalculateAllMaxRadii();
                return;
            }
            if (mMoveableSC.AxisAlignedRectangles.Contains(rectangleToRemove))
            {
                mMoveableSC.AxisAlignedRectangles.Remove(rectangleToRemove);
                mMoveableSC.CalculateAllMaxRadii();
                return;
            }
            if (mAxisBasedStaticSC.AxisAlignedRectangles.Contains(rectangleToRemove))
            {
                mAxisBasedStaticSC.AxisAlignedRectangles.Remove(rectangleToRemove);
                mAxisBasedStaticSC.CalculateAllMaxRadii();
                return;
            }
            if (mPlayerBlockerSC.AxisAlignedRectangles.Contains(rectangleToRemove))
            {
                mPlayerBlockerSC.AxisAlignedRectangles.Remove(rectangleToRemove);
                mPlayerBlockerSC.CalculateAllMaxRadii();
            }
        }

        /// <summary>
        /// Calls RemoveFromManagers on all four collections.
        /// </summary>
        public static void Clear()
        {
            mAxisBasedStaticSC.RemoveFromManagers();
            mDynamicAddedSC.RemoveFromManagers();
            mMoveableSC.RemoveFromManagers();
            mPlayerBlockerSC.RemoveFromManagers();
        }

        /// <summary>
        /// The level's rectangles are appended to the static collection, then radii and order are
        /// computed so the static collection is ready for axis-based tests.
        /// </summary>
        public static void SetStaticRectangle(PositionedObjectList<AxisAlignedRectangle> levelCollision, Axis sortAxis)
        {
            if (!mAxisBasedStaticSC.IsEmpty)
            {
                mAxisBasedStaticSC.RemoveFromManagers();
            }

            // The sort axis is shared by all four collections. Changing it here re-sorts all of
            // them, so every collection is ordered along the axis used by the collision tests.
            mSortingAxis = sortAxis;
            mDynamicAddedSC.SortAscending(mSortingAxis);
            mMoveableSC.SortAscending(mSortingAxis);
            mPlayerBlockerSC.SortAscending(mSortingAxis);
            mAxisBasedStaticSC.AxisAlignedRectangles.AddRange(levelCollision);
            mAxisBasedStaticSC.CalculateAllMaxRadii();
            mAxisBasedStaticSC.SortAscending(mSortingAxis);
        }

        /// <summary>
        /// The only place the moveable collection is sorted, so it must run after moveable objects
        /// change position and before the next collision tests.
        /// </summary>
        public static void Update()
        {
            mMoveableSC.SortAscending(mSortingAxis);
        }

        /// <summary>
        /// One collection per kind of collider; the class only ever adds rectangles to them.
        /// mSortingAxis starts at X and is changed only by SetStaticRectangle.
        /// </summary>
        static ShapeCollection mAxisBasedStaticSC = new ShapeCollection();
        static ShapeCollection mDynamicAddedSC = new ShapeCollection();
        static ShapeCollection mMoveableSC = new ShapeCollection();
        static ShapeCollection mPlayerBlockerSC = new ShapeCollection();
        static Axis mSortingAxis = Axis.X;
    }
}
