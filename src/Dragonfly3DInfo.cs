using System;
using System.Drawing;

using Grasshopper.Kernel;

namespace Dragonfly3D
{
    /// <summary>
    /// Registers the assembly with Grasshopper; the Id must stay fixed so saved definitions keep
    /// resolving to this library.
    /// </summary>
    public class Dragonfly3DInfo: GH_AssemblyInfo
    {
    public override string Name
    {
      get
      {
        return "Dragonfly3D";
      }
    }
    public override Bitmap Icon
    {
      get
      {
        //Return a 24x24 pixel bitmap to represent this GHA library.
        return Properties.Resources.logo24x24;
      }
    }
    public override string Description
    {
      get
      {
        //Return a short string describing the purpose of this GHA library.
        return "";
      }
    }
    /// <summary>
    /// Changing this Guid makes Grasshopper treat the plug-in as a different library.
    /// </summary>
    public override Guid Id
    {
      get
      {
        return new Guid("198bc489-61ad-406e-8990-f5a0dc4dda5e");
      }
    }
     
    public override string AuthorName
    {
      get
      {
        //Return a string identifying you or your company.
        return "Alex Sample";
      }
    }
    public override string AuthorContact
    {
      get
      {
        //Return a string representing your preferred contact details.
        return "alex.sample@mail.example";
      }
    }

    
    /// <summary>
    /// Reports the version stamped on the built assembly rather than a hard-coded string.
    /// </summary>
    public override string AssemblyVersion
    {
      get
      {
        return GetType().Assembly.GetName().Version.ToString();
      }
    }

    
    /// <summary>
    /// Runs before components load so the tab shows this icon and the 'D' symbol; the category name
    /// must match the one components use.
    /// </summary>
    public class DragonflyCategoryIcon : GH_AssemblyPriority
    {
      public override GH_LoadingInstruction PriorityLoad()
      {
        Grasshopper.Instances.ComponentServer.AddCategoryIcon("Dragonfly3D", Dragonfly3D.Properties.Resources.logo24x24);
        Grasshopper.Instances.ComponentServer.AddCategorySymbolName("Dragonfly3D", 'D');
        return GH_LoadingInstruction.Proceed;
      }
    }
  }
}
