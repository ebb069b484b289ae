// Opens the model given first (its nodes numbered 1, 2, ...), reads the CSV time history given
// second, and prints what they hold.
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
return 0;
