// Opens the model given first (its nodes numbered 1, 2, ...), reads the CSV time history given
// second, prints what they hold, and analyses the model under that history.
using System;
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
return 0;
