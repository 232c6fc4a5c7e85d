// Does the host's part, as Grasshopper would: loads the Dragonfly3D plug-in, then solves a layout
// definition and a geometry definition fed from it on one stand-in document, wired as on a canvas.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;

// Loads Dragonfly3D.dll from the program's folder, runs its priority loaders and indexes each
// component type by its display name, then builds the layout and geometry definitions on one
// document and prints what they yield. Add makes a fresh component by name, Wire joins an output
// to an input, and Out reads the first value of an output. The bars and forces kept from the
// layout feed the geometry model's equilibrium targets, so each NewSolution solves both in source
// order. The geometry model is solved once with Reset on and once with Start on, and then its
// scheduled solutions run until it reports Converged.
var plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dragonfly3D.dll"));
var types = plugin.GetTypes();
// Single throws unless exactly one type in the plug-in derives from GH_AssemblyInfo; this instance
// is used only for the banner line.
var info = (GH_AssemblyInfo)Activator.CreateInstance(types.Single(t => t.IsSubclassOf(typeof(GH_AssemblyInfo))));
Console.WriteLine($"Loaded {info.Name} {info.Id}, version {info.AssemblyVersion}, by {info.AuthorName}");
// The priority loaders register the category icon and symbol on the shared component server; the
// two dictionary lookups below throw KeyNotFoundException if nothing was registered under
// "Dragonfly3D".
foreach (var type in types.Where(t => t.IsSubclassOf(typeof(GH_AssemblyPriority))))
    ((GH_AssemblyPriority)Activator.CreateInstance(type)).PriorityLoad();
var server = Instances.ComponentServer;
Console.WriteLine($"Category icon {server.CategoryIcons["Dragonfly3D"].Size}, symbol '{server.CategorySymbols["Dragonfly3D"]}'");
var componentTypes = new Dictionary<string, Type>();
// Each component is made once only to read its metadata; Dictionary.Add throws if two components
// share a Name, and Add below finds types by that name.
foreach (var type in types.Where(t => t.IsSubclassOf(typeof(GH_Component))))
{
    var c = (GH_Component)Activator.CreateInstance(type);
    componentTypes.Add(c.Name, type);
    Console.WriteLine($"  {c.Name} ({c.Category} / {c.SubCategory.Trim()}, {c.Exposure}), icon {c.Icon_24x24.Width}x{c.Icon_24x24.Height}");
}

var doc = new GH_Document();
// Creates a new instance on each call, so Deconstruct Model and Residual Vector can each sit on
// the document twice.
GH_Component Add(string name)
{
    var c = (GH_Component)Activator.CreateInstance(componentTypes[name]);
    doc.AddObject(c);
    return c;
}
// An input with several sources takes their data joined in wiring order, and adding a source
// expires the receiving component and whatever reads it.
void Wire(GH_Component from, int output, GH_Component to, int input) => to.Params.Input[input].AddSource(from.Params.Output[output]);
object Out(GH_Component c, int output) => c.Params.Output[output].VolatileData.FirstOrDefault();

// Layout step: a ground structure on six points, bounded, supported at both ends and loaded in the middle.
var groundStructure = Add("Generate Ground Structure");
groundStructure.Params.Input[1].SetPersistentData(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(2, 0, 0), new Point3d(0, 0, 1), new Point3d(1, 0, 1), new Point3d(2, 0, 1));
var lengthBounds = Add("Length Bounds");
// Upper 1.5, lower 0: of the 15 lines between the six points, the seven of length 1 and the four
// of length √2 stay, while the two of length 2 and the two of length √5 go.
lengthBounds.Params.Input[0].SetPersistentData(1.5);
lengthBounds.Params.Input[1].SetPersistentData(0.0);
var forceBounds = Add("Force Bounds");
forceBounds.Params.Input[0].SetPersistentData(10.0);
forceBounds.Params.Input[1].SetPersistentData(-10.0);
var supports = Add("Support");
supports.Params.Input[0].SetPersistentData(new Point3d(0, 0, 0), new Point3d(2, 0, 0));
var load = Add("Load");
load.Params.Input[0].SetPersistentData(new Point3d(1, 0, 0));
var loadVector = new Vector3d(0, 0, -1);
load.Params.Input[1].SetPersistentData(loadVector);
var layout = Add("Layout Model");
Wire(groundStructure, 0, layout, 0);
Wire(lengthBounds, 0, layout, 1);
// Length and force bounds share input 1, and supports and the load share input 2.
Wire(forceBounds, 0, layout, 1);
Wire(supports, 0, layout, 2);
Wire(load, 0, layout, 2);
var layoutParts = Add("Deconstruct Model");
Wire(layout, 0, layoutParts, 0);
var removeZero = Add("Remove Zero Bars");
Wire(layoutParts, 0, removeZero, 0);
// Remove Zero Bars takes the model's lines from output 0 and its forces from output 2; its output
// 1, the kept forces, feeds both the colours and the equilibrium targets.
Wire(layoutParts, 2, removeZero, 1);
var colours = Add("Force Colours");
Wire(removeZero, 1, colours, 0);
var layoutResidual = Add("Residual Vector");
Wire(layout, 0, layoutResidual, 0);
layoutResidual.Params.Input[1].SetPersistentData(new Point3d(1, 0, 0));

// Geometry step, fed from the layout: the top node onto the line z = 2, the bottom node onto the
// plane z = 0.5 and the hanger to length 1.5, the supports held by Control Node.
var equilibrium = Add("Equilibrium");
Wire(removeZero, 0, equilibrium, 0);
Wire(removeZero, 1, equilibrium, 1);
var length = Add("Length");
// The hanger from the loaded node (1,0,0) to the top node (1,0,1) starts at length 1 and is held
// at 1.5.
length.Params.Input[0].SetPersistentData(new Line(new Point3d(1, 0, 0), new Point3d(1, 0, 1)));
length.Params.Input[1].SetPersistentData(1.5);
var onCurve = Add("On Curve");
onCurve.Params.Input[0].SetPersistentData(new Point3d(1, 0, 1));
onCurve.Params.Input[1].SetPersistentData(new LineCurve(new Point3d(0, 0, 2), new Point3d(2, 0, 2)));
var onSurface = Add("On Surface");
onSurface.Params.Input[0].SetPersistentData(new Point3d(1, 0, 0));
onSurface.Params.Input[1].SetPersistentData(new PlaneSurface(new Point3d(0, 0, 0.5), new Vector3d(1, 0, 0), new Vector3d(0, 1, 0)));
var controlNodes = Add("Control Node");
controlNodes.Params.Input[0].SetPersistentData(new Point3d(0, 0, 0), new Point3d(2, 0, 0));
var options = Add("Geometry Options");
options.Params.Input[0].SetPersistentData(3);
var geometry = Add("Geometry Model");
Wire(equilibrium, 0, geometry, 0);
Wire(length, 0, geometry, 0);
Wire(onCurve, 0, geometry, 0);
Wire(onSurface, 0, geometry, 0);
Wire(controlNodes, 0, geometry, 1);
Wire(supports, 0, geometry, 2);
Wire(load, 0, geometry, 2);
Wire(options, 0, geometry, 5);
// Input 4 set to true resets the model, so the first solution leaves it paused until Start is set
// below.
geometry.Params.Input[4].SetPersistentData(true);
var geometryParts = Add("Deconstruct Model");
Wire(geometry, 0, geometryParts, 0);
var geometryResidual = Add("Residual Vector");
Wire(geometry, 0, geometryResidual, 0);
var arrows = Add("Display External Forces");
arrows.Params.Input[0].SetPersistentData(new Point3d(1, 0, 0.5));
arrows.Params.Input[1].SetPersistentData(loadVector);

doc.NewSolution(false);
Console.WriteLine($"\nLayout objective {Out(layout, 1)}, residual at (1,0,0): {Out(layoutResidual, 0)}");
foreach (var error in doc.Objects.SelectMany(c => c.RuntimeErrors)) Console.WriteLine($"  error: {error}");
var kept = removeZero.Params.Output;
// Each of these outputs has one entry per kept bar, so index i lines up a bar, its force and its
// colour.
for (int i = 0; i < kept[0].VolatileData.Count; i++)
    Console.WriteLine($"  bar {kept[0].VolatileData[i]}: force {kept[1].VolatileData[i]:0.####}, colour {colours.Params.Output[0].VolatileData[i]}");

Console.WriteLine($"\nGeometry model after Reset: {geometry.Message}");
// Reset goes off, then Start goes on; each SetPersistentData call expires the geometry model and
// what reads it.
geometry.Params.Input[4].SetPersistentData(false);
geometry.Params.Input[3].SetPersistentData(true);
doc.NewSolution(false);
var solutions = 1;
while (solutions < 100 && geometry.Message != "Converged" && doc.RunScheduledSolution()) solutions++;
Console.WriteLine($"Geometry model: {geometry.Message} after {solutions} solution(s), global error {Out(geometry, 1)}, iterations {Out(geometry, 2)}");
var parts = geometryParts.Params.Output;
for (int i = 0; i < parts[0].VolatileData.Count; i++)
    Console.WriteLine($"  bar {parts[0].VolatileData[i]}: force {parts[2].VolatileData[i]:0.####}");
// This is the first load point of the solved geometry; the index throws if the model gave none.
var loaded = (Point3d)parts[3].VolatileData[0];
geometryResidual.Params.Input[1].SetPersistentData(loaded);
doc.NewSolution(false);
Console.WriteLine($"Residual at the loaded node {loaded}: {Out(geometryResidual, 0)}");
foreach (var arrow in doc.DrawViewportWires().Arrows)
    Console.WriteLine($"Arrow drawn from {arrow.Line.From} to {arrow.Line.To}, {arrow.Colour.Name}, width {arrow.Thickness}");
