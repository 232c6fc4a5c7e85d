/*
 * Creates one OnSurfaceAD target per input point, all tied to the same surface, and outputs them
 * as a list for the geometry step.
 */
using Dragonfly3D.Elements;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Dragonfly3D.Components
{
    public class OnSurfaceComponent : GH_Component
    {
        public OnSurfaceComponent()
          : base("On Surface", "OnSrfT",
              "Aims to bring a set of points onto a given surface.",
              "Dragonfly3D", "   Geometry")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Pts", "Points to be on a surface", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Target", "T", "On surface target for geometry step", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare the input variables
            List<Point3d> points = new List<Point3d>();
            // Stays null if the surface input supplies nothing, because the GetData result is not
            // checked; each target is then constructed with null.
            Surface surface = null;

            // Retrieve the values from the data access
            DA.GetDataList(0, points);
            DA.GetData(1, ref surface);

            // List order follows the point order, so the i-th target belongs to the i-th point,
            // and an empty point list yields an empty output.
            List<OnSurfaceAD> onSurfaceADs = new List<OnSurfaceAD>();
            foreach (Point3d point in points)
            {
                // The same surface reference is passed to every constructor call in this solve.
                onSurfaceADs.Add(new OnSurfaceAD(surface, point));
            }

            DA.SetDataList(0, onSurfaceADs);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.on_surface;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid
        {
            get { return new Guid("51EBD44E-04C4-4F72-9D64-3C91FD31C3EA"); }
        }
    }
}
