// Opens the model given first (its nodes numbered 1, 2, ...), reads the CSV time history given
// second, prints what they hold, analyses the model under that history, and gives the top node's
// acceleration response and history.
using System;
using System.IO;
using SirenNet;

var siren = new Siren();
if (args.Length < 2 || siren.Open(args[0]) != 0 || siren.ReadCSVTimeHist(args[1]) != 0)
{
    Console.Error.WriteLine("usage: Example <model file> <time history CSV>, both readable");
    return 1;
}
Console.WriteLine($"Siren {siren.Version()}, {siren.NumNodes()} nodes");
for (int node = 1; node <= siren.NumNodes(); node++)
    Console.WriteLine($"node {node}: level {siren.NodeLevel(node)}");
for (int h = 1; h <= siren.NumHist(); h++)
    Console.WriteLine($"time history {h}: {siren.GetTimeHistoryName(h)}, {siren.GetNumberofTimeHistPoints(h)} points");
if (siren.Analyse(1) != 0)
{
    Console.Error.WriteLine("the analysis failed");
    return 1;
}
for (int node = 1; node <= siren.NumNodes(); node++)
{
    double dispTime = 0, disp = 0, accTime = 0, acc = 0;
    siren.GetMaxNodalDisp(node, ref dispTime, ref disp);
    siren.GetMaxNodalAccel(node, ref accTime, ref acc);
    Console.WriteLine($"node {node}: largest displacement {disp:G4} at {dispTime} s, acceleration {acc:G4} at {accTime} s");
}
int top = 1;
for (int node = 2; node <= siren.NumNodes(); node++)
    if (siren.NodeLevel(node) > siren.NodeLevel(top)) top = node;
double period = 0;
double peak = siren.NodeAccRS(1, ref period);
Console.WriteLine($"top node {top}: peak absolute acceleration response {peak:G4} at a period of {period:G3} s");
string path = Path.Combine(Path.GetTempPath(), "top-acceleration.csv");
if (siren.ExportCSV(path, 2, top) == 0)
    Console.WriteLine($"top node {top}: acceleration history written to {path}");
return 0;
