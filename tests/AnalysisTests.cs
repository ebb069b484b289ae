/*
 * Checks the Siren wrapper end to end. Each test writes a model and a time history to files
 * through the inherited Write, opens and reads them, and analyses. It then compares the results
 * with closed-form values or with the equilibrium of each mass. Most tests share the oscillator
 * model and the constant-acceleration history that Analysed sets up, so a change to either moves
 * expected numbers in several tests. Result points count from 1, one for each output step. The
 * accessors are also tried with no model, no analysis, unknown items and points out of range.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static System.FormattableString;

namespace SirenNet.Tests
{
    public class AnalysisTests : TempFiles
    {
        // An undamped oscillator of period 1 s (mass 2 on a spring from the ground node), output
        // every 5th step.
        private static readonly double W = 2 * Math.PI;
        /// <summary>
        /// Stiffness 2·W² over mass 2 gives ω² = W², so the period is 2π/W = 1 s; the upper node
        /// stands 4 above the ground node.
        /// </summary>
        private static readonly string Oscillator = Invariant($"node 1 0 0\nnode 2 4 2\nelement 7 1 2 {2 * W * W} 0\noutput 5\n");

        // A constant ground acceleration for 1 s, in steps of 0.01 s.
        private Siren Analysed()
        {
            var siren = new Siren();
            siren.Open(Write("model.txt", Oscillator));
            siren.ReadCSVTimeHist(Write("step.csv", string.Join("\n", Enumerable.Range(0, 101).Select(i => Invariant($"{i / 100.0},1")))));
            Assert.Equal(0, siren.Analyse(1));
            return siren;
        }

        [Fact]
        public void AnalyseFollowsTheExactResponse()
        {
            Siren siren = Analysed();
            Assert.Equal(0.01, siren.GetTimeStep());
            Assert.Equal(5, siren.GetStepsBetweenOutput());
            // 101 points are 100 steps, and output every 5th step gives 100 / 5 + 1 = 21 result
            // points; point 11 is step 50, at 0.5 s.
            Assert.Equal(21, siren.GetNumAnalysisTimeSteps(1));
            Assert.Equal(0.5, siren.GetTimeforResultPoint(11));
            // At 0.5 s: u = -(1 - cos wt) / w^2, the ground has moved t^2 / 2 at the speed t.
            Assert.Equal(-2 / (W * W), siren.NodeRelDisp(2, 11), 4);
            Assert.Equal(0.125 - 2 / (W * W), siren.NodeDisp(2, 11), 4);
            Assert.Equal(0.5, siren.NodeVelocity(2, 11), 3);
            Assert.Equal(2, siren.NodeAcceleration(2, 11), 3);
            Assert.Equal(0.125, siren.NodeDisp(1, 11), 10);
            double stress = 0, strain = 0;
            // The force is the stiffness times the stretch, 2W² · (-2/W²) = -4, both returned and
            // written to stress; the strain is the stretch over the height 4.
            Assert.Equal(-4, siren.StressatTimePoint(7, 11, ref stress), 3);
            Assert.Equal(-4, stress, 3);
            siren.StrainatTimePoint(7, 11, ref strain);
            Assert.Equal(-0.5 / (W * W), strain, 5);
        }

        [Fact]
        public void DampedFloorsStayInEquilibrium()
        {
            var siren = new Siren();
            // Two floors, masses 5 and 4 at heights 3 and 6, joined by springs with dampers; the
            // history has 300 points 0.02 s apart.
            siren.Open(Write("model.txt", "node 1 0 0\nnode 2 3 5\nnode 3 6 4\nelement 1 1 2 900 6\nelement 2 2 3 700 9\n"));
            siren.ReadTextFile(Write("quake.txt", string.Join("\n", Enumerable.Range(0, 300).Select(i => Invariant($"{i * 0.02} {Math.Sin(i * 0.3) + Math.Cos(i * 0.11)}")))));
            siren.Analyse(1);
            double f1 = 0, f2 = 0;
            foreach (int p in new[] { 37, 150, 299 })
            {
                siren.StressatTimePoint(1, p, ref f1);
                siren.StressatTimePoint(2, p, ref f2);
                // Newton's law for each floor mass: element 1 below node 2 and element 2 above it
                // act on it with opposite signs, node 3 has only element 2, and the forces include
                // damping.
                Assert.Equal(0, 5 * siren.NodeAcceleration(2, p) + f1 - f2, 8);
                Assert.Equal(0, 4 * siren.NodeAcceleration(3, p) + f2, 8);
                // A nonzero force keeps the two equations from holding trivially.
                Assert.NotEqual(0, f2);
            }
        }

        [Fact]
        public void MaximaAreKeptAcrossAnalyses()
        {
            Siren siren = Analysed();
            // This history, 0.5 for 0.02 s, responds less than the first, so each maximum must
            // still be the first analysis's, at 0.5 s.
            siren.ReadCSVTimeHist(Write("small.csv", "0,0.5\n0.01,0.5\n0.02,0.5\n"));
            Assert.Equal(0, siren.Analyse(2));
            double time = 0, value = 0, level = 0;
            Assert.Equal(0, siren.GetMaxNodalRelDisp(2, ref time, ref value));
            Assert.Equal(0.5, time);
            Assert.Equal(-2 / (W * W), value, 4);
            siren.GetMaxNodalAccel(2, ref time, ref value);
            Assert.Equal(2, value, 3);
            Assert.Equal(0, siren.MaxEleStress(7, ref time, ref value, ref level));
            // Level 1 is that of the element's lower node, the ground node at height 0.
            Assert.Equal((0.5, -4, 1), (time, Math.Round(value, 3), level));
            siren.MaxEleStrain(7, ref time, ref value, ref level);
            Assert.Equal(-0.5 / (W * W), value, 5);
        }

        [Fact]
        public void SaveWithResultsAddsAResultLinePerPointAndNode()
        {
            var siren = new Siren();
            string path = Write("model.txt", Oscillator);
            siren.Open(path);
            siren.ReadCSVTimeHist(Write("short.csv", "0,1\n0.01,1\n0.02,1\n"));
            // With no analysis, saving with results writes the model without any result line.
            Assert.Equal(0, siren.SaveFileWithResults());
            Assert.DoesNotContain("result", File.ReadAllText(path));
            Siren analysed = Analysed();
            Assert.Equal(0, analysed.SaveFileWithResults());
            // Analysed writes its model under the same name, model.txt, so this file now holds
            // that analysed model and its results.
            string[] results = File.ReadAllLines(Path.Combine(Dir, "model.txt")).Where(l => l.StartsWith("result")).ToArray();
            // 21 result points times 2 nodes; the lines go point by point, node 1 then node 2, so
            // index 21 is node 2 at point 11, 0.5 s.
            Assert.Equal(42, results.Length);
            Assert.StartsWith("result 2 0.5 ", results[21]);
            // Reopening the saved file shows that result lines are accepted when reading a model.
            Assert.Equal(0, siren.Open(path));
            Assert.Equal(2, siren.NumNodes());
        }

        [Fact]
        public void NoResultsWithoutAnAnalysisOrForUnknownItems()
        {
            var siren = new Siren();
            Assert.True(siren.Analyse(1) < 0);
            siren.Open(Write("model.txt", Oscillator));
            Assert.True(siren.Analyse(1) < 0);
            double time = 0, value = 0, level = 0;
            // Node results read NaN when there is nothing to give, while element stress and strain
            // give 0.
            Assert.Equal(double.NaN, siren.NodeDisp(2, 1));
            Assert.True(siren.GetMaxNodalDisp(2, ref time, ref value) < 0);
            Assert.True(siren.MaxEleStress(7, ref time, ref value, ref level) < 0);
            Assert.True(siren.GetTimeforResultPoint(1) < 0);

            siren = Analysed();
            // Only one history has been read here, so history 2 fails.
            Assert.True(siren.Analyse(2) < 0);
            Assert.Equal(double.NaN, siren.NodeDisp(9, 1));
            // Point 22 lies past the last of 21, and point 0 before the first.
            Assert.Equal(double.NaN, siren.NodeAcceleration(2, 22));
            Assert.Equal(double.NaN, siren.NodeVelocity(2, 0));
            Assert.Equal(0, siren.StressatTimePoint(9, 1, ref value));
            Assert.Equal(0, siren.StrainatTimePoint(7, 22, ref value));
            Assert.True(siren.GetMaxNodalVelocity(9, ref time, ref value) < 0);
            Assert.True(siren.MaxEleStrain(9, ref time, ref value, ref level) < 0);
            // Opening a model again drops the maxima and results of earlier analyses.
            siren.Open(Path.Combine(Dir, "model.txt"));
            Assert.True(siren.GetMaxNodalRelDisp(2, ref time, ref value) < 0);
            Assert.Equal(double.NaN, siren.NodeRelDisp(2, 1));
        }
    }
}
