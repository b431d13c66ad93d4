/*
 * Frames the camera on a set of focus rectangles. Each Update merges every rectangle in
 * _focusBoundingPolygons into one axis-aligned box. It then finds the box centre and a Z distance
 * at which the camera's field of view holds the whole box, and moves the camera toward that
 * target. The current box and the previous frame's box are kept as two corner pairs, and
 * TakeControl seeds both from the camera's view volume. The target is raised so its visible bottom
 * edge is not below _yLimit, and the camera either jumps there or follows a damped spring, but
 * only after TakeControl(true). GameSetting.ActiveCamera must exist before construction, since the
 * constructor reads it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Math.Geometry;
using Point = FlatRedBall.Math.Geometry.Point;


namespace Trashman
{
    public class DynamicBoundingCameraController
    {
        #region debug settings  
        
        /// <summary>
        /// Set to true by the constructor; gates the debug outline refresh at the end of Update.
        /// </summary>
        private bool _debugging;

        #endregion

        #region properties

        private bool _takeControl;
  
        private Polygon _debugPolygon;
        /// <summary>
        /// Current merged box as world-space bottom-left and top-right corners, rewritten by
        /// UpdateCameraBounding every frame.
        /// </summary>
        private Point _mergeBottomLeft, _mergeTopRight;
        /// <summary>
        /// The previous frame's box, copied before each merge.
        /// </summary>
        private Point _lastMergeBottomLeft, _lastMergeTopRight;
         
        /// <summary>
        /// AdjustCameraView raises the target Y so the lowest visible point on the Z 0 plane stays
        /// at or above this value; the constructor sets 370.
        /// </summary>
        private float _yLimit; //this is the cameras y lower bound

        private float _savedCameraZOffsetFromPlayer;

        // stiffness:
        private Vector3 _stiffness;
        
        // damping
        private Vector3 _damping;

        // mass = inertia:
        private float _mass;

        // enbale the spring - camera    
        private bool _enableSpCam;

        public bool EnableSpCam
        {
            set { _enableSpCam = value; }
        }

        // velocity vector
        private Vector3 _spVelocity;

        // acceleration vector
       
        private Vector3 _spAcc;
        
           
          
       
        public float YLimit
        { 
            set
            {
                _yLimit = value; 
            }
        }

        /// <summary>
        /// With one entry, only Points[1] and Points[3] of that polygon are read as its top-right
        /// and bottom-left corners, so entries need the five-point layout that
        /// CreateFocusBoundingPolygon builds; with several entries, MergePolygon reads every point.
        /// </summary>
        public List<Polygon> _focusBoundingPolygons;
        #endregion

        #region ctor, dtor
        public DynamicBoundingCameraController()
        {
            _focusBoundingPolygons = new List<Polygon>();
            _takeControl = false;

            _debugging = true;
            _yLimit = 370;
            _savedCameraZOffsetFromPlayer = 0;

           
            _debugPolygon = new Polygon();
            _debugPolygon.Visible = true;
            // Multiplying by (1,1,0) keeps the camera's X and Y and zeroes Z, so the outline sits
            // on the Z 0 plane.
            _debugPolygon.Position = GameSetting.ActiveCamera.Position * new Vector3(1, 1, 0);
            _debugPolygon.Points = new FlatRedBall.Math.Geometry.Point[] {
                new Point(-1, 1),
                new Point(1, 1),
                new Point(1,-1),
                new Point(-1,-1),
                new Point(-1,1)};

            // With mass 10 and stiffness 2000, each unit of displacement gives 200 units of
            // acceleration per axis, Z included.
            _mass = 10;
            _enableSpCam = true;

            _spAcc = Vector3.Zero;
            _spVelocity = Vector3.Zero;

            _damping = new Vector3(10, 10, 10);
            _stiffness = new Vector3(2000, 2000, 2000);
        }
        #endregion

        #region entry function
        /// <summary>
        /// Switches the camera's dynamic bounding on or off to match the flag; control state is
        /// read by UpdateCamera on each frame.
        /// </summary>
        public void TakeControl(bool takeControl, bool reserveLastFocusPolygons = false)
        {
            _takeControl = takeControl;
            if (takeControl)
            {
                GameSetting.ActiveCamera.EnableDynamicBounding = true;

                _savedCameraZOffsetFromPlayer = GameSetting.ActiveCamera.CurrentZOffsetFromPlayer;
                // Seeding both corner pairs from position plus or minus the view volume gives the
                // first area comparison a non-zero previous box.
                _lastMergeBottomLeft.X = GameSetting.ActiveCamera.Position.X - GameSetting.ActiveCamera.XViewVolume;
                _lastMergeBottomLeft.Y = GameSetting.ActiveCamera.Position.Y - GameSetting.ActiveCamera.YViewVolume;

                _lastMergeTopRight.X = GameSetting.ActiveCamera.Position.X +  GameSetting.ActiveCamera.XViewVolume;
                _lastMergeTopRight.Y = GameSetting.ActiveCamera.Position.Y +  GameSetting.ActiveCamera.YViewVolume;

                _mergeBottomLeft = _lastMergeBottomLeft;
                _mergeTopRight = _lastMergeTopRight;
                // Pass true to keep framing the rectangles gathered before the handover.
                if(!reserveLastFocusPolygons)
                    _focusBoundingPolygons.Clear();
             
            }
            else
            {
                GameSetting.ActiveCamera.EnableDynamicBounding = false;
            }
               
        }

        /// <summary>
        /// Order matters: the corners must be merged before AdjustCameraView reads them, and the
        /// target must exist before UpdateCamera moves toward it.
        /// </summary>
        public virtual void Update()
        {
            UpdateCameraBounding();

            Vector3 pos = AdjustCameraView();   

            UpdateCamera( pos);
                
            if (_debugging)
            {
                DebugCameraBounding();
            }

        }
        #endregion

        #region private function
        /// <summary>
        /// Builds a closed rectangle centred on position, with points ordered top-left, top-right,
        /// bottom-right, bottom-left and top-left again, so index 1 is top-right and index 3 is
        /// bottom-left. The polygon is hidden and appended to _focusBoundingPolygons.
        /// </summary>
        private Polygon CreateFocusBoundingPolygon(Vector2 size, Vector3 position)
        {
            
            Polygon polygon = new Polygon();
            polygon.Color = Color.Green;
            polygon.Position = position;
            polygon.Visible = false;
            polygon.Points = new FlatRedBall.Math.Geometry.Point[] {
                new Point(-size.X / 2, size.Y / 2),
                new Point(size.X / 2, size.Y / 2),
                new Point(size.X / 2, -size.Y / 2),
                new Point(-size.X / 2, -size.Y / 2),
                new Point(-size.X / 2, size.Y / 2)};
                
            _focusBoundingPolygons.Add(polygon);
           

            return polygon;
        }

        private Vector3 AdjustCameraView( )
        {
            
            Vector3 pos = new Vector3();
            float boundingChange = GetBoundPolygonPercentChange();

            pos.X = (float)(_mergeBottomLeft.X + _mergeTopRight.X) / 2;
            pos.Y = (float)(_mergeBottomLeft.Y + _mergeTopRight.Y) / 2 ;

            // Distance at which half the box height fills half the vertical field of view; the X
            // line does the same with the horizontal half-angle via AspectRatio. For example, a
            // box 200 wide and 100 high with a field of view of pi/2 and aspect 2 gives 50 and 50,
            // so Z is 50.
            float mergIn45YPositionDistance = (float)(_mergeTopRight.Y-_mergeBottomLeft.Y)/ 2/ (float)System.Math.Tan(GameSetting.ActiveCamera.FieldOfView / 2);
            float mergIn45XPositionDistance = (float)(_mergeTopRight.X - _mergeBottomLeft.X) / 2  / ((float)System.Math.Tan(GameSetting.ActiveCamera.FieldOfView / 2) * GameSetting.ActiveCamera.AspectRatio);
            pos.Z = (mergIn45YPositionDistance >= mergIn45XPositionDistance ? mergIn45YPositionDistance : mergIn45XPositionDistance) + 0;

            pos.Y -= 16;

            // Lowest Y visible on the Z 0 plane from height pos.Z. Continuing the example, a box
            // from (0,0) gives pos.Y 50-16=34 and bottomPos 34-50=-16.
            float bottomPos = pos.Y - (float)System.Math.Tan(GameSetting.ActiveCamera.FieldOfView / 2) * pos.Z;

            float overborder = 0;
            if (bottomPos < _yLimit)
            {
                // Negative when below the limit, so subtracting it raises pos.Y. With bottomPos
                // -16 and limit 370, overborder is -386 and pos.Y becomes 420, putting the bottom
                // edge exactly at 370.
                overborder = bottomPos - _yLimit;
            }

            pos.Y = pos.Y - overborder;
            return pos;
        }
        private void DebugCameraBounding()
        {
            // Resizes the outline to the merged box, centred on its midpoint.
            _debugPolygon.Position = new Vector3((float)(_mergeBottomLeft.X + _mergeTopRight.X) / 2, (float)(_mergeBottomLeft.Y + _mergeTopRight.Y) / 2, 0);
            double boundWidth = (_mergeTopRight.X - _mergeBottomLeft.X) / 2;
            double boundHeight = (_mergeTopRight.Y - _mergeBottomLeft.Y) / 2;
            
            _debugPolygon.Points = new FlatRedBall.Math.Geometry.Point[] {
                new Point(-boundWidth, boundHeight),
                new Point(boundWidth, boundHeight),
                new Point(boundWidth, -boundHeight),
                new Point(-boundWidth, -boundHeight),
                new Point(-boundWidth, boundHeight)};
            _debugPolygon.Color = Color.Blue;

            // The outline is refreshed but left hidden.
            _debugPolygon.Visible = false;
        }
        private void UpdateCamera(Vector3 pos)
        {
            
            // Without control nothing moves, and the view volume is not refreshed either.
            if (!_takeControl)
                return;

           // The direct path places the camera on the target without adding
           // YCameraOffsetFromPlayer.
           if (!_enableSpCam)
               GameSetting.ActiveCamera.Position = pos;
           else
           { 
            Vector3 displacement = GameSetting.ActiveCamera.Position -
                (pos + new Vector3(0 ,GameSetting.YCameraOffsetFromPlayer ,0));
            
            // Spring force is minus stiffness times displacement, minus damping times velocity. A
            // displacement of 10 with zero velocity gives a force of -20000 and, after division by
            // the mass, an acceleration of -2000.
            Vector3 springForce = -_stiffness *  displacement - _damping * _spVelocity;

            _spAcc = springForce / _mass;
            // Velocity is this frame's acceleration times elapsed seconds, not a running sum. At
            // 1/60 s, -2000 gives -33.3 and a step of about -0.56, and that velocity feeds the
            // damping term on the next frame.
            _spVelocity = _spAcc * TimeManager.SecondDifference;
            Vector3 deltaCam =  _spVelocity * TimeManager.SecondDifference;
            
            GameSetting.ActiveCamera.Position = GameSetting.ActiveCamera.Position + deltaCam;
           }

           
            // Recomputes the view-volume extents after the move; TakeControl reads XViewVolume and
            // YViewVolume.
            GameSetting.ActiveCamera.UpdateViewVolume();
        }


        private void UpdateCameraBounding()
        {
            _lastMergeBottomLeft = _mergeBottomLeft;
            _lastMergeTopRight = _mergeTopRight;
            Polygon mergedPolygon = new Polygon();
            // Fallback used when the list is empty: a 2x2 square around the camera's X and Y.
            mergedPolygon.Position = GameSetting.ActiveCamera.Position * new Vector3(1, 1, 0);
            mergedPolygon.Points = new FlatRedBall.Math.Geometry.Point[] {
                new Point(-1, 1),
                new Point(1, 1),
                new Point(1,-1),
                new Point(-1,-1),
                new Point(-1,1)};
            if (_focusBoundingPolygons.Count > 1)
            {
                mergedPolygon = _focusBoundingPolygons[0];
                
                for (int i = 1; i < _focusBoundingPolygons.Count; i++)
                    mergedPolygon = MergePolygon(mergedPolygon, _focusBoundingPolygons[i]);
               
            }
            else if (_focusBoundingPolygons.Count == 1)
            {
                mergedPolygon =  _focusBoundingPolygons[0];
                
            }

            Vector3 mergePos = mergedPolygon.Position;

            // Position plus the point offsets at index 3 and index 1 gives the box corners.
            _mergeBottomLeft = new Point(mergePos.X + mergedPolygon.Points[3].X, mergePos.Y + mergedPolygon.Points[3].Y);
            _mergeTopRight = new Point(mergePos.X + mergedPolygon.Points[1].X, mergePos.Y + mergedPolygon.Points[1].Y); 
            


        }


        private float GetBoundPolygonPercentChange()
        {
            // Both areas are made positive; change is relative to the previous area. For example,
            // 5000 to 10000 gives 1.0, and a previous area of zero gives infinity or NaN.
            float lastArea = (float)((_lastMergeTopRight.X - _lastMergeBottomLeft.X) * (_lastMergeTopRight.Y - _lastMergeBottomLeft.Y));
            float currentArea = (float)((_mergeTopRight.X - _mergeBottomLeft.X) * (_mergeTopRight.Y - _mergeBottomLeft.Y));
            if (currentArea < 0)
                currentArea = -currentArea;

            if (lastArea < 0)
                lastArea = -lastArea;

            float change = (currentArea - lastArea) / lastArea;
            return change;
        }

        /// <summary>
        /// Returns a new rectangle that bounds every point of both polygons, each point taken as
        /// Position plus its offset, laid out like CreateFocusBoundingPolygon's polygons with Z 0.
        /// </summary>
        private Polygon MergePolygon(Polygon p1, Polygon p2)
        {
            Point bottomLeft = new Point();
            Point topRight = new Point();
            //first compare all points of p1:
            bottomLeft.X = p1.Position.X + p1.Points[0].X;
            // The seed values come from p1's first point, so both extremes start inside the set.
            bottomLeft.Y = p1.Position.Y + p1.Points[0].Y;
            topRight.X = p1.Position.X + p1.Points[0].X;
            topRight.Y = p1.Position.Y + p1.Points[0].Y;

           
            foreach (Point p in p1.Points)
            {
                Point gloabalP;
                gloabalP.X = p1.Position.X + p.X;
                gloabalP.Y = p1.Position.Y + p.Y;
                if (bottomLeft.X >= gloabalP.X)
                    bottomLeft.X = gloabalP.X;
                if (bottomLeft.Y >= gloabalP.Y)
                    bottomLeft.Y = gloabalP.Y;
                
                if (topRight.X <= gloabalP.X)
                    topRight.X = gloabalP.X;
                if (topRight.Y <= gloabalP.Y)
                    topRight.Y = gloabalP.Y;
            }

            //then compare all points of p2:
           

            foreach (Point p in p2.Points)
            {
                Point gloabalP;
                gloabalP.X = p2.Position.X + p.X;
                gloabalP.Y = p2.Position.Y + p.Y;
                if (bottomLeft.X >= gloabalP.X)
                    bottomLeft.X = gloabalP.X;
                if (bottomLeft.Y >= gloabalP.Y)
                    bottomLeft.Y = gloabalP.Y;

                if (topRight.X <= gloabalP.X)
                    topRight.X = gloabalP.X;
                if (topRight.Y <= gloabalP.Y)
                    topRight.Y = gloabalP.Y;
            }




            // For example, p1 at (0,0) with half-size 10 and p2 at (30,0) with half-size 5 span x
            // from -10 to 35 and y from -10 to 10, giving midpoint (12.5,0), half-width 22.5 and
            // half-height 10.
            Vector2 midPoint = new Vector2((float)(topRight.X + bottomLeft.X) / 2, (float)(topRight.Y + bottomLeft.Y) / 2);
            float width = (float)(topRight.X - bottomLeft.X) / 2;
            float height = (float)(topRight.Y - bottomLeft.Y) / 2;
            Polygon p3 = new Polygon();
           
            p3.Position = new Vector3(midPoint, 0);
            p3.Points = new FlatRedBall.Math.Geometry.Point[] {
                new Point(-width, height),
                new Point(width, height),
                new Point(width, -height),
                new Point(-width, -height),
                new Point(-width, height)};
            return p3;

        }
        #endregion
    }
}
