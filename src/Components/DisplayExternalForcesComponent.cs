/*
 * Grasshopper component that draws external force arrows in the Rhino viewport and has no outputs.
 * SolveInstance runs once per data item and appends one DisplayVector to the display_vectors
 * field, which is cleared on the first iteration. DrawViewportWires later draws every stored entry
 * as an arrow. The field is the only link between solving and drawing, so drawing always shows
 * whatever the latest solution collected.
 */
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;


namespace Dragonfly3D.Components
{
    public class DisplayExternalForcesComponent : GH_Component
    {
        /// <summary>
        /// Filled by SolveInstance and read by DrawViewportWires; null until the first solution
        /// runs.
        /// </summary>
        private List<DisplayVector> display_vectors;

        public DisplayExternalForcesComponent()
          : base("Display External Forces", "DispExtFor",
              "Display external forces (loads & reaction forces).",
              "Dragonfly3D", "Results")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "Pt", "Origin point of vector", GH_ParamAccess.item);
            pManager.AddVectorParameter("Vector", "Vec", "Vector to display", GH_ParamAccess.item);
            pManager.AddColourParameter("Colour", "Col", "Coulour of the displayed vector", GH_ParamAccess.item, Color.DarkGreen);
            pManager.AddIntegerParameter("Thickness", "T", "Thickness of the displayed vector", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("Change vector", "cVec", "Changes the way the vector is displayed", GH_ParamAccess.item, false);

            // All inputs are optional, so a missing value makes GetData fail and the item is
            // skipped instead of the component raising an error.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Iteration 0 starts a new solution, so arrows from the previous solution are dropped
            // while those from the current run build up.
            if (DA.Iteration == 0)
            {
                display_vectors = new List<DisplayVector>();
            }

            Point3d point = Point3d.Unset;
            Vector3d vector = Vector3d.Unset;
            Color colour = Color.Black;
            int thickness = 1;
            bool change_vector = false;

            bool success = true;
            // The && chain stops reading at the first failed GetData, and success ends up false.
            success = success && DA.GetData(0, ref point);
            success = success && DA.GetData(1, ref vector);
            success = success && DA.GetData(2, ref colour);
            success = success && DA.GetData(3, ref thickness);
            success = success && DA.GetData(4, ref change_vector);

            // Items are dropped if any read failed, the point or vector is unset, the vector has
            // zero length, the colour is fully transparent or the thickness is below 1.
            if (!success || !point.IsValid || !vector.IsValid || vector.IsZero || colour.A == 0 || thickness <= 0)
                return;

            // Moves the arrow so it ends at the input point rather than starting there; point
            // (0,0,0) with vector (1,0,0) draws from (-1,0,0) to the origin.
            if (change_vector)
                point -= vector;

            display_vectors.Add(new DisplayVector()
            {
                Point = point,
                Vector = vector,
                Colour = colour,
                Width = thickness
            });
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // A locked (disabled) component draws nothing.
            if (Locked)
                return;

            if (display_vectors == null)
                return;

            foreach (DisplayVector display_vector in display_vectors)
            {
                Color colour = display_vector.Colour;

                // When the component is selected, every arrow uses the selection wire colour
                // instead of its own colour.
                if (Attributes.Selected)
                    colour = args.WireColour_Selected;

                // This Line constructor runs from the point to the point plus the vector, so the
                // line's length is the vector's length.
                Line line = new Line(display_vector.Point, display_vector.Vector);
                // The arrowhead is 20% of the arrow length, so a vector of length 5 gets a head of
                // size 1.
                args.Display.DrawLineArrow(line, colour, display_vector.Width, line.Length * 0.2);
            }
        }

        protected override System.Drawing.Bitmap Icon => Dragonfly3D.Properties.Resources.display_ext;


        public override Guid ComponentGuid
        {
            get { return new Guid("29576EB7-1DE1-45C5-832C-73A4D649111C"); }
        }

        /// <summary>
        /// One stored arrow: its start point, direction and length, colour and line width in
        /// pixels.
        /// </summary>
        private struct DisplayVector
        {
            public Point3d Point;
            public Vector3d Vector;
            public Color Colour;
            public int Width;
        }
    }
}
