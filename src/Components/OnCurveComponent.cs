/*
 * Creates one OnCurveAD target per input point, all tied to the same curve, and outputs them as a
 * list for the geometry step.
 */
using Dragonfly3D.Elements;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Dragonfly3D.Components
{
    public class OnCurveComponent : GH_Component
    {
        public OnCurveComponent()
          : base("On Curve", "OnCrvT",
              "Aims to bring a set of points onto a given curve.",
              "Dragonfly3D", "   Geometry")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Pts", "Points to be on a curve", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Target", "T", "On curve target for geometry step", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare the input variables
            List<Point3d> points = new List<Point3d>();
            // Stays null if the curve input supplies nothing, because the GetData result is not
            // checked; each target is then constructed with null.
            Curve curve = null;

            // Retrieve the values from the data access
            DA.GetDataList(0, points);
            DA.GetData(1, ref curve);

            // List order follows the point order, so the i-th target belongs to the i-th point,
            // and an empty point list yields an empty output.
            List<OnCurveAD> onCurveADs = new List<OnCurveAD>();
            foreach (Point3d point in points)
            {
                // The same curve reference is passed to every constructor call in this solve.
                onCurveADs.Add(new OnCurveAD(curve, point));
            }

            DA.SetDataList(0, onCurveADs);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.on_curve;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid
        {
            get { return new Guid("B89DCF28-3F62-4FE4-BEE9-D4CF72E29172"); }
        }
    }
}
