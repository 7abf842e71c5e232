using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace FenveLor.HelperClasses
{
    /// <summary>
    /// Drags a solid cylinder of radius r from a fixed start point to the cursor, rebuilding it on
    /// each cursor move.
    /// </summary>
    class PipeJig : EntityJig
    {
        Point3d mCenterPt;
        Point3d mStartPt;
        Point3d mEndPt;
        Point3d mAxisPt;
        Point3d acquiredPoint; // no need for Point3dCollection
        Vector3d mNormal;
        Vector3d mMajorAxis;
        double mRadiusRatio;
        bool mIsArc;
        int mPromptCounter;
        double r;
        
        DynamicDimensionDataCollection m_dims;

        //Sets the points ob the object being dragged
        //Called only once before the dragging begins
        //Adds a dimension to the entity based on the type of entity

        #region Methods to be overridden in JigClass

        public void SetPoints(Point3dCollection points)
        {
            // Three points describe an arc, with the centre as the middle point. Any other count
            // uses only the first two as start and end, so fewer than two points throws.
            if (points.Count == 3)
            {
                mIsArc = true;
                mCenterPt = points[1];
                mStartPt = points[0];
                mEndPt = points[2];

                Autodesk.AutoCAD.Geometry.Plane plane = new Plane(mStartPt, mCenterPt, mEndPt);
                mNormal = plane.Normal;
            }
            else
            {
                mStartPt = points[0];
                mEndPt = points[1];

                // This gives the direction from end to start. Update recomputes mNormal from start
                // to end before building the profile.
                mNormal = (mStartPt - mEndPt).GetNormal();
            }
        }

        /// <summary>
        /// rd becomes the pipe radius. mPromptCounter starts at 0, so Sampler asks for the end
        /// point.
        /// </summary>
        public PipeJig(Point3d startPt, double rd) : base(new Solid3d())//To define the entity that can be  jigged, override the constructor and call the base constructor with an empty entity of type of the entity to be jigged.
        {
            mStartPt = startPt;
            r = rd;
            mRadiusRatio = 0.00001;
            mPromptCounter = 0;
        }
        #endregion

        /// <summary>
        /// Accepts input from the user when the drag operation begins or an update is requested
        /// </summary>
        /// <param name="prompts"></param>
        /// <returns></returns>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts = new JigPromptPointOptions();
            jigOpts.UserInputControls = ( UserInputControls.Accept3dCoordinates | UserInputControls.NoNegativeResponseAccepted | UserInputControls.NoZeroResponseAccepted );

            // 0 is used for 'Move' Prompt
            if( mPromptCounter == 0)
            {
                jigOpts.Message = "\nPipe end point:";
                PromptPointResult res = prompts.AcquirePoint(jigOpts);
                if (res.Status == PromptStatus.Cancel)
                    // the prompt was cancelled
                    return SamplerStatus.Cancel;
                Point3d acquiredPoint = res.Value;

                // Returning NoChange when the point has not moved means the solid is not rebuilt
                // for the same point.
                if (acquiredPoint != mEndPt)
                    mEndPt = acquiredPoint;
                else
                    return SamplerStatus.NoChange;

                // A cancel has returned above; otherwise treat as a normal OK/right mouse case
                return SamplerStatus.OK;
            }
            else
                // went to other Cases besides 0
                return SamplerStatus.NoChange;
        }//close sample

        /// <summary>
        /// When an input is made by any of the sampler methods, this method is called to update the entity in question.
        /// YOu will just need to use tge set methods of the entity to update the entity with new parameters
        /// If the entity doesnt change, this method is not called
        /// </summary>
        /// <returns></returns>
        protected override bool Update()
        {
            //Updates the entity with information set in the sampler method
            switch ( mPromptCounter )
            {
                case 0:
                    Solid3d pipe = ( ( Solid3d )base.Entity );

                    // A zero-length direction cannot be normalized or extruded, so the solid keeps
                    // its last shape while the cursor sits on the start point.
                    if ( mEndPt.DistanceTo( mStartPt ) > 0 )
                    {
                        mNormal = ( ( this.mEndPt - this.mStartPt ).GetNormal() );
                        // The circle is centred on the start point and lies square to the pipe
                        // axis, so extruding it along the line gives a straight cylinder. Example:
                        // start (0,0,0), end (0,0,10) and r 2 give a cylinder of radius 2 and
                        // length 10 along Z.
                        Autodesk.AutoCAD.DatabaseServices.Circle circle = new Autodesk.AutoCAD.DatabaseServices.Circle( this.mStartPt, this.mNormal, r );
                        DBObjectCollection objcol = new DBObjectCollection();
                        objcol.Add( circle );

                        DBObjectCollection regions = Autodesk.AutoCAD.DatabaseServices.Region.CreateFromCurves( objcol );
                        Autodesk.AutoCAD.DatabaseServices.Line path = new Autodesk.AutoCAD.DatabaseServices.Line( mStartPt, mEndPt );

                        // A taper angle of 0 keeps the radius constant along the length.
                        pipe.ExtrudeAlongPath( (Autodesk.AutoCAD.DatabaseServices.Region) regions[ 0 ], path, 0 );
                    }
                    break;

                case 1:
                    //Since we wont update the entity ever again all we need to do is..return false
                    break;
            }
            // Always true, so the drag display is redrawn even for counter values that change
            // nothing.
            return ( true );
        }//close updating

        /// <summary>
        /// Called when an entity is resisted after each movememnt of the intuit device
        /// If an entity has dimensiosn associated with it, a DynamicDimensionData collection object needs to be sent before any update.
        /// Two Ddimensiondata objects-- a linear and a radial must be created then added to this collection object.
        /// So, the below function call should be the first one to be executed after we have the points in hand
        /// The points set previously in SetPoints is used to create the associated dimensions
        /// </summary>
        /// <param name="dimScale"></param>
        /// <returns></returns>
        protected override DynamicDimensionDataCollection GetDynamicDimensionData(double dimScale)
        {
            return ( m_dims );
        }
       
        /// <summary>
        /// Called after a dimension changes its value
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDimensionValueChanged(DynamicDimensionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Writing your own Method to use a switch block for updating the dimensions based on the current state of the entity being jigged.
        /// </summary>
        private void UpdateDimensions()
        {
            switch ( mPromptCounter )
            {
                case 0:
                    Solid3d pipe = ( ( Solid3d )base.Entity );
                    break;
            }
        }//close dimendions

        /// <summary>
        /// Any value other than 0 stops Sampler from acquiring points and Update from rebuilding
        /// the solid.
        /// </summary>
        public void setPromptCounter(int i){ mPromptCounter = i; }//close sucounter

        /// <summary>
        /// Gives callers the solid built during the drag.
        /// </summary>
        public Entity GetEntity(){ return base.Entity; }//close getEntity
    }
}
