/*
 * Grasshopper component that maps each bar force to a colour and returns one colour per force in
 * the same order. Compression (negative) gets the C colour, tension (positive) the T colour, and
 * near-zero forces the null-bar colour. All three colours can be overridden and default to blue,
 * red and white.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Dragonfly3D.Components
{
    public class ForceColorsComponent : GH_Component
    {
        public ForceColorsComponent()
          : base("Force Colours", "ForceCol",
              "Define colours for for bar forces (default: tension: red, compression: blue, null bars: white).",
              "Dragonfly3D", "Results")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Forces are read as a list, so one colour list comes out per solve.
            pManager.AddNumberParameter("Forces", "Forces", "", GH_ParamAccess.list);
            pManager.AddColourParameter("C-colour", "C", "Colour for bars in compression", GH_ParamAccess.item, Color.Blue);
            pManager.AddColourParameter("T-colour", "T", "Colour for bars in tension", GH_ParamAccess.item, Color.Red);
            pManager.AddColourParameter("0-colour", "0", "Colour for null bars", GH_ParamAccess.item, Color.White);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "Clr", "List of colours for bars", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> forces = new List<double>();
            // These starting values match the input defaults.
            Color cColor = Color.Blue;
            Color tColor = Color.Red;
            Color nullColor = Color.White;

            // With no forces the output is an empty colour list.
            DA.GetDataList(0, forces);
            DA.GetData(1, ref cColor);
            DA.GetData(2, ref tColor);
            DA.GetData(3, ref nullColor);

            List<Color> colors = new List<Color>();
            // Example: forces [-3, 0.00000005, 2] give [C colour, null colour, T colour].
            foreach (double f in forces)
            {
                // Forces within 1e-7 of zero count as null bars. Exactly one of the three tests
                // holds for a given value; a NaN force gets the null colour.
                if (f <= -0.0000001) colors.Add(cColor);
                if (f >= 0.0000001) colors.Add(tColor);
                if (!(f <= -0.0000001 || f >= 0.0000001)) colors.Add(nullColor);
            }
            DA.SetDataList(0, colors);
        }

        protected override System.Drawing.Bitmap Icon => Dragonfly3D.Properties.Resources.display_forces;

        public override Guid ComponentGuid
        {
            get { return new Guid("CA3AF1F1-4685-454D-ADF9-57357E56C874"); }
        }
    }
}
