// A stand-in for siren.SirenCom, the COM class of the analysis engine: the engine is a separate
// unmanaged program that these machines lack. It keeps the model and its time histories in
// memory and does the engine's work in a small, plain way. README.md gives its file formats.
// Statuses: 0 for success, a negative number for failure.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using static System.FormattableString;

namespace siren
{
    public class SirenCom
    {
        private class Node { public int Number; public double Z, Mass; }
        // I and J are indices into m_nodes.
        private class Element { public int Number, I, J; public double Stiffness, Damping; }
        private class History { public string Name; public List<double> Time = new List<double>(), Value = new List<double>(); }

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private List<Node> m_nodes;            // null when no model is open
        private List<Element> m_elements;
        private int m_outputSteps;
        private string m_path;
        private List<History> m_hists = new List<History>();

        #region Model file
        public int Open(string path)
        {
            Close();
            var nodes = new List<Node>();
            var elements = new List<Element>();
            var hists = new List<History>();
            int output = 1;
            try
            {
                var links = new List<string[]>();
                History cur = null;
                foreach (string raw in File.ReadLines(path))
                {
                    string line = raw.Split('#')[0].Trim();
                    if (line.Length == 0) continue;
                    string[] w = Words(line);
                    if (w[0] != "history" && !IsPoint(w)) cur = null;
                    if (w[0] == "node" && w.Length == 4)
                        nodes.Add(new Node { Number = int.Parse(w[1], Inv), Z = Num(w[2]), Mass = Num(w[3]) });
                    else if (w[0] == "element" && w.Length == 6)
                        links.Add(w);
                    else if (w[0] == "output" && w.Length == 2)
                        output = int.Parse(w[1], Inv);
                    else if (w[0] == "history")
                        hists.Add(cur = new History { Name = line.Substring(w[0].Length).Trim() });
                    else if (cur != null && IsPoint(w))
                        AddPoint(cur, w);
                    else if (w[0] != "result")
                        return -1;
                }
                foreach (string[] w in links)
                {
                    var e = new Element { Number = int.Parse(w[1], Inv), Stiffness = Num(w[4]), Damping = Num(w[5]) };
                    e.I = nodes.FindIndex(n => n.Number == int.Parse(w[2], Inv));
                    e.J = nodes.FindIndex(n => n.Number == int.Parse(w[3], Inv));
                    if (e.I < 0 || e.J < 0 || nodes[e.I].Z == nodes[e.J].Z) return -1;
                    elements.Add(e);
                }
            }
            catch (Exception e) when (Bad(e))
            {
                return -1;
            }
            if (output < 1 || !hists.All(Valid)) return -1;
            m_nodes = nodes;
            m_elements = elements;
            m_outputSteps = output;
            m_hists = hists;
            m_path = path;
            return 0;
        }

        public int Save()
        {
            return Write(m_path);
        }

        public int SaveAs(string path)
        {
            int status = Write(path);
            if (status == 0) m_path = path;
            return status;
        }

        public int SaveWithResults()
        {
            return -1;
        }

        private int Write(string path)
        {
            if (m_nodes == null) return -1;
            var lines = new List<string>();
            lines.AddRange(m_nodes.Select(n => Invariant($"node {n.Number} {n.Z} {n.Mass}")));
            lines.AddRange(m_elements.Select(e =>
                Invariant($"element {e.Number} {m_nodes[e.I].Number} {m_nodes[e.J].Number} {e.Stiffness} {e.Damping}")));
            lines.Add(Invariant($"output {m_outputSteps}"));
            foreach (History h in m_hists)
            {
                lines.Add("history " + h.Name);
                lines.AddRange(h.Time.Select((t, p) => Invariant($"{t} {h.Value[p]}")));
            }
            try
            {
                File.WriteAllLines(path, lines);
            }
            catch (Exception e) when (Bad(e))
            {
                return -1;
            }
            return 0;
        }

        // The engine asks whether to save in its own window; the stand-in has none and doesn't ask.
        public int Close()
        {
            int status = m_nodes == null ? -1 : 0;
            m_nodes = null;
            m_elements = null;
            m_path = null;
            m_hists = new List<History>();
            return status;
        }

        public int GetNumNodes()
        {
            return m_nodes == null ? 0 : m_nodes.Count;
        }

        // Levels are the distinct heights of the nodes in ascending order, from 1.
        public int GetNodeLevel(short node, out double level)
        {
            int i = FindNode(node);
            level = i < 0 ? 0 : Level(i);
            return i < 0 ? -1 : 0;
        }

        public int GetOutputSteps()
        {
            return m_nodes == null ? -1 : m_outputSteps;
        }
        #endregion

        #region Time histories
        public int AddCSVTimeHist(string path)
        {
            return ReadHist(path, true);
        }

        public int ReadTextFile(string path)
        {
            return ReadHist(path, false);
        }

        // Appends the file's points as a history named after the file; a first CSV line that isn't
        // two numbers is a header.
        private int ReadHist(string path, bool csv)
        {
            var h = new History { Name = Path.GetFileNameWithoutExtension(path) };
            try
            {
                bool first = true;
                foreach (string line in File.ReadLines(path))
                {
                    if (line.Trim().Length == 0) continue;
                    string[] w = csv ? line.Split(',') : Words(line);
                    if (IsPoint(w)) AddPoint(h, w);
                    else if (!csv || !first) return -1;
                    first = false;
                }
            }
            catch (Exception e) when (Bad(e))
            {
                return -1;
            }
            if (!Valid(h)) return -1;
            m_hists.Add(h);
            return 0;
        }

        public int GetNumTimeHist()
        {
            return m_hists.Count;
        }

        public int GetTimeHistPoints(short hist)
        {
            History h = Hist(hist);
            return h == null ? -1 : h.Time.Count;
        }

        public string GetTimeHistoryString(short hist)
        {
            History h = Hist(hist);
            return h == null ? "" : h.Name;
        }

        public double GetPointTime(short hist, short point)
        {
            History h = Hist(hist);
            return h == null || point < 1 || point > h.Time.Count ? -1 : h.Time[point - 1];
        }
        #endregion

        #region Analysis and results
        public int Analyse(short hist) { return -1; }
        public int GetResTimeStep(out double step) { step = 0; return -1; }
        public int GetNumResPoints(short hist) { return -1; }
        public double GetResTimePoint(int point) { return -1; }
        public int GetNodeTimeDisp(short node, int point, out double value) { value = 0; return -1; }
        public int GetNodeTimeRDisp(short node, int point, out double value) { value = 0; return -1; }
        public int GetNodeTimeVel(short node, int point, out double value) { value = 0; return -1; }
        public int GetNodeTimeAcc(short node, int point, out double value) { value = 0; return -1; }
        public double GetEleTimeStress(short elem, short point, out double value) { value = 0; return 0; }
        public double GetEleTimeStrain(short elem, short point, out double value) { value = 0; return 0; }
        public int GetMaxNodeDisp(short node, out double time, out double value) { time = value = 0; return -1; }
        public int GetMaxNodeRDisp(short node, out double time, out double value) { time = value = 0; return -1; }
        public int GetMaxNodeVel(short node, out double time, out double value) { time = value = 0; return -1; }
        public int GetMaxNodeAcc(short node, out double time, out double value) { time = value = 0; return -1; }
        public int GetMaxEleStress(short elem, out double time, out double value, out double level) { time = value = level = 0; return -1; }
        public int GetMaxEleStrain(short elem, out double time, out double value, out double level) { time = value = level = 0; return -1; }
        #endregion

        #region Spectra and exports
        public int GenAbsAccRS(short slot, short hist, double damping) { return -1; }
        public int GetAbsAccRSPoint(short slot, out double period, out double value) { period = value = 0; return -1; }
        public int GenGenericRS(short slot, short hist, short type, double damping) { return -1; }
        public int GetGenericRSPoint(short point, short type, out double period, out double value) { period = value = 0; return -1; }
        public int GenSpecRatio(short slot, short hist, double damping) { return -1; }
        public int GetNodePeriodSR(short slot, out double period, out double value) { period = value = 0; return -1; }
        public int CalcNLPOAmpFactor(out double factor) { factor = 0; return -1; }
        public int ExportCSV(string path, short type, short node) { return -1; }
        public int ExportCSVSpecRatio(string path, short node, short hist, double damping) { return -1; }
        public int ExportCSVResponseSpec(string path, short node, short hist, short type, double damping) { return -1; }
        #endregion

        #region Helpers
        private int FindNode(int number)
        {
            return m_nodes == null ? -1 : m_nodes.FindIndex(n => n.Number == number);
        }

        private int Level(int node)
        {
            return m_nodes.Select(n => n.Z).Distinct().Count(z => z < m_nodes[node].Z) + 1;
        }

        private History Hist(int hist)
        {
            return hist < 1 || hist > m_hists.Count ? null : m_hists[hist - 1];
        }

        private static string[] Words(string line)
        {
            return line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }

        private static double Num(string s)
        {
            return double.Parse(s, NumberStyles.Float, Inv);
        }

        private static bool IsPoint(string[] w)
        {
            return w.Length == 2 && w.All(s => double.TryParse(s, NumberStyles.Float, Inv, out _));
        }

        private static void AddPoint(History h, string[] w)
        {
            h.Time.Add(Num(w[0]));
            h.Value.Add(Num(w[1]));
        }

        // A history needs two points or more, at increasing times.
        private static bool Valid(History h)
        {
            return h.Time.Count >= 2 && h.Time.Zip(h.Time.Skip(1), (a, b) => a < b).All(x => x);
        }

        // The failures of reading or writing a file, or of a number in it.
        private static bool Bad(Exception e)
        {
            return e is IOException || e is UnauthorizedAccessException || e is FormatException
                || e is OverflowException || e is ArgumentException;
        }
        #endregion
    }
}
