// A stand-in for siren.SirenCom, the COM class of the analysis engine: the engine is a separate
// unmanaged program that these machines lack. It keeps the model, its time histories, the last
// analysis and the spectra in memory, and does the engine's work in a small, plain way.
// README.md gives its file formats.
// Statuses: 0 for success, a negative number for failure.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using static System.FormattableString;

namespace siren
{
    public class SirenCom
    {
        private class Node { public int Number; public double Z, Mass; }
        // I and J are indices into m_nodes.
        private class Element { public int Number, I, J; public double Stiffness, Damping; }
        private class History { public string Name; public List<double> Time = new List<double>(), Value = new List<double>(); }
        // The response to one history at every step: Node[quantity][node][step] for the quantities
        // below, and Ele[0 stress, 1 strain][element][step].
        private class Response { public double Step; public double[] Time, Ground; public double[][][] Node, Ele; }
        private const int Disp = 0, RelDisp = 1, Vel = 2, Acc = 3;

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private List<Node> m_nodes;            // null when no model is open
        private List<Element> m_elements;
        private int m_outputSteps;
        private string m_path;
        private List<History> m_hists = new List<History>();
        private Response m_last;               // the last analysis
        // The value of largest magnitude and its time, [quantity][node or element], across every
        // analysis since the model was opened; null before the first.
        private (double Time, double Value)[][] m_nodeMax, m_eleMax;
        // Spectra by slot, each with its type and a value for each of Periods: 70, evenly spaced on
        // a log scale from 0.02 s to 5 s.
        private readonly Dictionary<int, (int Type, double[] Values)> m_accSpectra = new(), m_genericSpectra = new(), m_ratios = new();
        private static readonly double[] Periods = Enumerable.Range(0, 70).Select(i => 0.02 * Math.Pow(5 / 0.02, i / 69.0)).ToArray();
        private static readonly string[] Types = { "ARS", "RRV", "RRD", "PSV", "SD", "SV", "SA" };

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
            return Write(m_path, false);
        }

        public int SaveAs(string path)
        {
            int status = Write(path, false);
            if (status == 0) m_path = path;
            return status;
        }

        public int SaveWithResults()
        {
            return Write(m_path, true);
        }

        private int Write(string path, bool results)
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
            for (int s = 0; results && m_last != null && s < m_last.Time.Length; s += m_outputSteps)
            {
                double[][][] q = m_last.Node;
                lines.AddRange(m_nodes.Select((n, i) => Invariant(
                    $"result {n.Number} {m_last.Time[s]} {q[Disp][i][s]} {q[RelDisp][i][s]} {q[Vel][i][s]} {q[Acc][i][s]}")));
            }
            return WriteLines(path, lines);
        }

        // The engine asks whether to save in its own window; the stand-in has none and doesn't ask.
        public int Close()
        {
            int status = m_nodes == null ? -1 : 0;
            m_nodes = null;
            m_elements = null;
            m_path = null;
            m_hists = new List<History>();
            m_last = null;
            m_nodeMax = m_eleMax = null;
            m_accSpectra.Clear();
            m_genericSpectra.Clear();
            m_ratios.Clear();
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
        public int Analyse(short hist)
        {
            History h = Hist(hist);
            if (m_nodes == null || h == null) return -1;
            m_last = Integrate(h);
            m_nodeMax = Track(m_nodeMax, m_last.Node, m_last.Time);
            m_eleMax = Track(m_eleMax, m_last.Ele, m_last.Time);
            return 0;
        }

        public int GetResTimeStep(out double step)
        {
            step = m_last == null ? 0 : m_last.Step;
            return m_last == null ? -1 : 0;
        }

        public int GetNumResPoints(short hist)
        {
            History h = Hist(hist);
            return m_nodes == null || h == null ? -1 : (h.Time.Count - 1) / m_outputSteps + 1;
        }

        public double GetResTimePoint(int point)
        {
            int s = ResStep(point);
            return s < 0 ? -1 : m_last.Time[s];
        }

        public int GetNodeTimeDisp(short node, int point, out double value) { return NodeResult(Disp, node, point, out value); }
        public int GetNodeTimeRDisp(short node, int point, out double value) { return NodeResult(RelDisp, node, point, out value); }
        public int GetNodeTimeVel(short node, int point, out double value) { return NodeResult(Vel, node, point, out value); }
        public int GetNodeTimeAcc(short node, int point, out double value) { return NodeResult(Acc, node, point, out value); }
        public double GetEleTimeStress(short elem, short point, out double value) { return value = EleResult(0, elem, point); }
        public double GetEleTimeStrain(short elem, short point, out double value) { return value = EleResult(1, elem, point); }
        public int GetMaxNodeDisp(short node, out double time, out double value) { return NodeMax(Disp, node, out time, out value); }
        public int GetMaxNodeRDisp(short node, out double time, out double value) { return NodeMax(RelDisp, node, out time, out value); }
        public int GetMaxNodeVel(short node, out double time, out double value) { return NodeMax(Vel, node, out time, out value); }
        public int GetMaxNodeAcc(short node, out double time, out double value) { return NodeMax(Acc, node, out time, out value); }
        public int GetMaxEleStress(short elem, out double time, out double value, out double level) { return EleMax(0, elem, out time, out value, out level); }
        public int GetMaxEleStrain(short elem, out double time, out double value, out double level) { return EleMax(1, elem, out time, out value, out level); }

        // The step of output point (from 1) of the last analysis, or -1.
        private int ResStep(int point)
        {
            int s = (point - 1) * m_outputSteps;
            return m_last == null || point < 1 || s >= m_last.Time.Length ? -1 : s;
        }

        private int NodeResult(int q, short node, int point, out double value)
        {
            int i = FindNode(node), s = ResStep(point);
            value = i < 0 || s < 0 ? 0 : m_last.Node[q][i][s];
            return i < 0 || s < 0 ? -1 : 0;
        }

        private double EleResult(int q, short elem, int point)
        {
            int e = FindElement(elem), s = ResStep(point);
            return e < 0 || s < 0 ? 0 : m_last.Ele[q][e][s];
        }

        private int NodeMax(int q, short node, out double time, out double value)
        {
            int i = m_nodeMax == null ? -1 : FindNode(node);
            (time, value) = i < 0 ? (0, 0) : m_nodeMax[q][i];
            return i < 0 ? -1 : 0;
        }

        // level is the level of the element's lower node.
        private int EleMax(int q, short elem, out double time, out double value, out double level)
        {
            int e = m_eleMax == null ? -1 : FindElement(elem);
            (time, value) = e < 0 ? (0, 0) : m_eleMax[q][e];
            level = 0;
            if (e < 0) return -1;
            Element el = m_elements[e];
            level = Level(m_nodes[el.I].Z < m_nodes[el.J].Z ? el.I : el.J);
            return 0;
        }

        private static (double Time, double Value)[][] Track((double Time, double Value)[][] max, double[][][] q, double[] time)
        {
            max ??= q.Select(items => new (double Time, double Value)[items.Length]).ToArray();
            for (int j = 0; j < q.Length; j++)
                for (int i = 0; i < q[j].Length; i++)
                    for (int s = 0; s < time.Length; s++)
                        if (Math.Abs(q[j][i][s]) > Math.Abs(max[j][i].Value)) max[j][i] = (time[s], q[j][i][s]);
            return max;
        }

        // The model's response to a history of ground accelerations, at the history's first time
        // step. The ground's velocity and displacement are the running integrals of its
        // acceleration (trapezoid rule, from rest); nodes at Z = 0 move with the ground.
        private Response Integrate(History h)
        {
            int n = h.Time.Count, nn = m_nodes.Count, nf = 0;
            double dt = h.Time[1] - h.Time[0];
            double[] ag = h.Value.ToArray(), vg = new double[n], dg = new double[n];
            for (int s = 1; s < n; s++)
            {
                vg[s] = vg[s - 1] + dt * (ag[s - 1] + ag[s]) / 2;
                dg[s] = dg[s - 1] + dt * (vg[s - 1] + vg[s]) / 2;
            }
            int[] dof = m_nodes.Select(node => node.Z == 0 ? -1 : nf++).ToArray();
            var m = new double[nf];
            var k = new double[nf, nf];
            var c = new double[nf, nf];
            for (int i = 0; i < nn; i++)
                if (dof[i] >= 0) m[dof[i]] = m_nodes[i].Mass;
            foreach (Element e in m_elements)
                foreach ((int a, int b) in new[] { (e.I, e.J), (e.J, e.I) })
                {
                    if (dof[a] < 0) continue;
                    k[dof[a], dof[a]] += e.Stiffness;
                    c[dof[a], dof[a]] += e.Damping;
                    if (dof[b] < 0) continue;
                    k[dof[a], dof[b]] -= e.Stiffness;
                    c[dof[a], dof[b]] -= e.Damping;
                }
            double[][][] rel = Newmark(m, c, k, ag, dt);
            double[] rest = new double[n];
            double[] Of(int q, int i) { return dof[i] < 0 ? rest : rel[q][dof[i]]; }
            var r = new Response { Step = dt, Time = h.Time.ToArray(), Ground = ag };
            r.Node = new[]
            {
                Enumerable.Range(0, nn).Select(i => Of(0, i).Select((u, s) => u + dg[s]).ToArray()).ToArray(),
                Enumerable.Range(0, nn).Select(i => Of(0, i)).ToArray(),
                Enumerable.Range(0, nn).Select(i => Of(1, i).Select((v, s) => v + vg[s]).ToArray()).ToArray(),
                Enumerable.Range(0, nn).Select(i => Of(2, i).Select((a, s) => a + ag[s]).ToArray()).ToArray(),
            };
            // Between two nodes, the absolute velocities differ as the relative ones do.
            double[][] u = r.Node[RelDisp], v = r.Node[Vel];
            r.Ele = new[]
            {
                m_elements.Select(e => Enumerable.Range(0, n).Select(s =>
                    e.Stiffness * (u[e.J][s] - u[e.I][s]) + e.Damping * (v[e.J][s] - v[e.I][s])).ToArray()).ToArray(),
                m_elements.Select(e => Enumerable.Range(0, n).Select(s =>
                    (u[e.J][s] - u[e.I][s]) / Math.Abs(m_nodes[e.J].Z - m_nodes[e.I].Z)).ToArray()).ToArray(),
            };
            return r;
        }

        // Newmark's average acceleration method (gamma 1/2, beta 1/4) for M u'' + C u' + K u = -M ag,
        // from rest, with M diagonal: the displacements, velocities and accelerations, [0, 1, 2][dof][step].
        private static double[][][] Newmark(double[] m, double[,] c, double[,] k, double[] ag, double dt)
        {
            int nf = m.Length, n = ag.Length;
            double[][][] res = Enumerable.Range(0, 3).Select(q => Enumerable.Range(0, nf).Select(i => new double[n]).ToArray()).ToArray();
            if (nf == 0) return res;
            var M = Matrix<double>.Build.DiagonalOfDiagonalArray(m);
            var C = Matrix<double>.Build.DenseOfArray(c);
            var factor = (Matrix<double>.Build.DenseOfArray(k) + C * (2 / dt) + M * (4 / (dt * dt))).Cholesky();
            var ones = Vector<double>.Build.Dense(nf, 1);
            Vector<double> u = Vector<double>.Build.Dense(nf), v = u, a = ones * -ag[0];
            for (int s = 0; s < n; s++)
            {
                if (s > 0)
                {
                    var next = factor.Solve(M * (u * (4 / (dt * dt)) + v * (4 / dt) + a - ones * ag[s]) + C * (u * (2 / dt) + v));
                    a = (next - u) * (4 / (dt * dt)) - v * (4 / dt) - a;
                    v = (next - u) * (2 / dt) - v;
                    u = next;
                }
                for (int i = 0; i < nf; i++)
                {
                    res[0][i][s] = u[i];
                    res[1][i][s] = v[i];
                    res[2][i][s] = a[i];
                }
            }
            return res;
        }
        #endregion

        #region Spectra and exports
        // The Gen... members take the damping in percent, the exports as a fraction.
        public int GenAbsAccRS(short slot, short hist, double damping)
        {
            return Store(m_accSpectra, slot, 0, NodeSpectrum(TopNode(), hist, 0, damping / 100));
        }

        public int GetAbsAccRSPoint(short slot, out double period, out double value)
        {
            return Peak(m_accSpectra, slot, out period, out value);
        }

        public int GenGenericRS(short slot, short hist, short type, double damping)
        {
            return Store(m_genericSpectra, slot, type, NodeSpectrum(TopNode(), hist, type, damping / 100));
        }

        // Point 0 to 69 of the spectrum in slot 1.
        public int GetGenericRSPoint(short point, short type, out double period, out double value)
        {
            period = value = 0;
            if (!m_genericSpectra.TryGetValue(1, out var spectrum) || spectrum.Type != type || point < 0 || point >= Periods.Length) return -1;
            (period, value) = (Periods[point], spectrum.Values[point]);
            return 0;
        }

        public int GenSpecRatio(short slot, short hist, double damping)
        {
            return Store(m_ratios, slot, 0, Ratio(TopNode(), hist, damping / 100));
        }

        public int GetNodePeriodSR(short slot, out double period, out double value)
        {
            return Peak(m_ratios, slot, out period, out value);
        }

        // The top node's peak absolute acceleration over the peak ground acceleration, in the last analysis.
        public int CalcNLPOAmpFactor(out double factor)
        {
            int top = TopNode();
            factor = m_last == null || top < 0 ? 0 : m_last.Node[Acc][top].Max(Math.Abs) / m_last.Ground.Max(Math.Abs);
            return m_last == null || top < 0 ? -1 : 0;
        }

        public int ExportCSV(string path, short type, short node)
        {
            int i = FindNode(node);
            if (m_last == null || i < 0 || type < 0 || type > 3) return -1;
            double[] values = m_last.Node[new[] { RelDisp, Disp, Acc, Vel }[type]][i];
            var lines = new List<string> { "time," + new[] { "relative displacement", "displacement", "acceleration", "velocity" }[type] };
            for (int s = 0; s < values.Length; s += m_outputSteps) lines.Add(Invariant($"{m_last.Time[s]},{values[s]}"));
            return WriteLines(path, lines);
        }

        public int ExportCSVSpecRatio(string path, short node, short hist, double damping)
        {
            return Export(path, "ratio", Ratio(FindNode(node), hist, damping));
        }

        public int ExportCSVResponseSpec(string path, short node, short hist, short type, double damping)
        {
            double[] values = NodeSpectrum(FindNode(node), hist, type, damping);
            return values == null ? -1 : Export(path, Types[type], values);
        }

        // The top node stands for the slab: the largest Z, the lowest number among equals; -1 with no model.
        private int TopNode()
        {
            return m_nodes == null ? -1 : Enumerable.Range(0, m_nodes.Count)
                .OrderByDescending(i => m_nodes[i].Z).ThenBy(i => m_nodes[i].Number).DefaultIfEmpty(-1).First();
        }

        // The spectrum of a type of the node's absolute acceleration under a history, computed as
        // Analyse does without keeping its results; null for no model, an unknown node, history or type.
        private double[] NodeSpectrum(int node, short hist, int type, double damping)
        {
            History h = Hist(hist);
            if (node < 0 || h == null || type < 0 || type >= Types.Length) return null;
            Response r = Integrate(h);
            return Spectrum(r.Node[Acc][node], r.Step, type, damping);
        }

        // The node's ARS over the ARS of the ground motion, the history itself, period by period.
        private double[] Ratio(int node, short hist, double damping)
        {
            double[] spectrum = NodeSpectrum(node, hist, 0, damping);
            if (spectrum == null) return null;
            History h = Hist(hist);
            double[] ground = Spectrum(h.Value.ToArray(), h.Time[1] - h.Time[0], 0, damping);
            return spectrum.Select((v, p) => v / ground[p]).ToArray();
        }

        // For each of Periods, a linear oscillator from rest under the base acceleration; u is its
        // displacement relative to the base.
        private static double[] Spectrum(double[] baseAcc, double dt, int type, double damping)
        {
            return Periods.Select(period =>
            {
                double w = 2 * Math.PI / period;
                double[][][] r = Newmark(new[] { 1.0 }, new[,] { { 2 * damping * w } }, new[,] { { w * w } }, baseAcc, dt);
                double u = r[0][0].Max(Math.Abs), v = r[1][0].Max(Math.Abs);
                double a = r[2][0].Select((x, s) => Math.Abs(x + baseAcc[s])).Max();
                return new[] { a, v, u, w * u, u, v, w * w * u }[type];
            }).ToArray();
        }

        private static int Store(Dictionary<int, (int Type, double[] Values)> slots, short slot, int type, double[] values)
        {
            if (slot < 1 || values == null) return -1;
            slots[slot] = (type, values);
            return 0;
        }

        // The peak of the spectrum in a slot, and its period.
        private static int Peak(Dictionary<int, (int Type, double[] Values)> slots, short slot, out double period, out double value)
        {
            period = value = 0;
            if (!slots.TryGetValue(slot, out var spectrum)) return -1;
            int p = Array.IndexOf(spectrum.Values, spectrum.Values.Max());
            (period, value) = (Periods[p], spectrum.Values[p]);
            return 0;
        }

        private static int Export(string path, string name, double[] values)
        {
            return values == null ? -1 : WriteLines(path, values.Select((v, p) => Invariant($"{Periods[p]},{v}")).Prepend("period," + name));
        }
        #endregion

        #region Helpers
        private int FindNode(int number)
        {
            return m_nodes == null ? -1 : m_nodes.FindIndex(n => n.Number == number);
        }

        private int FindElement(int number)
        {
            return m_elements == null ? -1 : m_elements.FindIndex(e => e.Number == number);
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

        private static int WriteLines(string path, IEnumerable<string> lines)
        {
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

        // The failures of reading or writing a file, or of a number in it.
        private static bool Bad(Exception e)
        {
            return e is IOException || e is UnauthorizedAccessException || e is FormatException
                || e is OverflowException || e is ArgumentException;
        }
        #endregion
    }
}
