/*
 * Drives a two-node model, a ground node and a slab node joined by one spring element, with a 2 Hz
 * sine. The tests check the response spectra, spectral ratio, amplification factor and CSV exports
 * Siren derives from it. Opened writes and loads the model and the history, and tests call Analyse
 * before reading nodal accelerations. The last test checks that queries fail with negative codes
 * for unknown inputs.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static System.FormattableString;

namespace SirenNet.Tests
{
    public class SpectrumTests : TempFiles
    {
        // The slab, node 2, on a spring of period 0.2 s with 5 % damping, under a 2 Hz sine.
        private static readonly double W = 2 * Math.PI / 0.2;
        /// <summary>
        /// 401 samples at 0.01 s give 4 s of sin(4πt), a 2 Hz or 0.5 s motion.
        /// </summary>
        private static readonly double[] Ground = Enumerable.Range(0, 401).Select(i => Math.Sin(4 * Math.PI * i * 0.01)).ToArray();

        private Siren Opened()
        {
            var siren = new Siren();
            // The element's last two fields are W² and 0.1·W, that is 2 × 0.05 × W for the 5 %
            // damping. Invariant keeps the decimal points regardless of culture.
            siren.Open(Write("model.txt", Invariant($"node 1 0 0\nnode 2 3 1\nelement 1 1 2 {W * W} {0.1 * W}\n")));
            siren.ReadCSVTimeHist(Write("sine.csv", string.Join("\n", Ground.Select((a, i) => Invariant($"{i * 0.01},{a}")))));
            return siren;
        }

        [Fact]
        public void AccelerationSpectrumOfTheSlabPeaksAtItsMotion()
        {
            Siren siren = Opened();
            Assert.Equal(0, siren.GenerateAbsAccRS(2, 1));
            double period = 0, value = 0;
            Assert.Equal(0, siren.GetAbsAccRSPoint(2, ref period, ref value));
            // The 2 Hz drive puts the peak of the slab's acceleration spectrum near 0.5 s.
            Assert.InRange(period, 0.45, 0.55);
            double nodePeriod = 0;
            // NodeAccRS with 1 reports the same peak value and period, and with 2 it gives NaN.
            Assert.Equal(value, siren.NodeAccRS(1, ref nodePeriod));
            Assert.Equal(period, nodePeriod);
            Assert.Equal(double.NaN, siren.NodeAccRS(2, ref nodePeriod));

            // A stiff oscillator follows the slab: the shortest period gives its peak acceleration.
            siren.Analyse(1);
            double time = 0, peak = 0, p0 = 0, ars0 = 0;
            siren.GetMaxNodalAccel(2, ref time, ref peak);
            siren.GenerateGenericRS(1, 1, 0);
            siren.GetGenericRSPoint(0, 0, ref p0, ref ars0);
            Assert.Equal(1, ars0 / Math.Abs(peak), 2);
        }

        [Fact]
        public void GenericSpectraFollowTheirTypes()
        {
            Siren siren = Opened();
            double[] periods = null, rrv = null, rrd = null, sd = null, sv = null, sa = null;
            // The arrays start null and are filled by reference with one value per period.
            siren.GenericRS(1, 1, 1, ref periods, ref rrv);
            siren.GenericRS(1, 1, 2, ref periods, ref rrd);
            siren.GenericRS(1, 1, 5, ref periods, ref sv);
            siren.GenericRS(1, 1, 6, ref periods, ref sa);
            siren.GenericRS(1, 1, 4, ref periods, ref sd);
            // There are 70 periods from 0.02 s to 5 s. Types 2 and 4 match, as do types 1 and 5,
            // and type 6 is type 4 times (2π/T)².
            Assert.Equal(0.02, periods[0], 12);
            Assert.Equal(5, periods[69], 12);
            Assert.Equal(rrd, sd);
            Assert.Equal(rrv, sv);
            for (int p = 0; p < 70; p++)
                Assert.Equal(1, sa[p] / (Math.Pow(2 * Math.PI / periods[p], 2) * sd[p]), 9);
            Assert.Equal(0, siren.GenerateGenericRS(1, 1, 3));
            double period = 0, psv = 0;
            // The second argument must be the type last generated: 3 works here, and 4 fails
            // below.
            Assert.Equal(0, siren.GetGenericRSPoint(40, 3, ref period, ref psv));
            Assert.Equal(periods[40], period);
            // Type 3 is 2π/T times the type 4 value, and it stays within 10 % of type 5 at this
            // period.
            Assert.Equal(2 * Math.PI / period * sd[40], psv, 12);
            Assert.InRange(sv[40] / psv, 0.9, 1.1);
            Assert.True(siren.GetGenericRSPoint(40, 4, ref period, ref psv) < 0);
            // History 2 does not exist, so the call fails and the array comes back as 70 zeros.
            Assert.True(siren.GenericRS(1, 2, 4, ref periods, ref sd) < 0);
            Assert.Equal(new double[70], sd);
        }

        [Fact]
        public void SpectralRatioPeaksAtTheSlabsPeriod()
        {
            Siren siren = Opened();
            Assert.Equal(0, siren.GenerateNodeSpecRatio(1));
            double period = 0, ratio = 0;
            Assert.Equal(0, siren.GetNodeSpecRatio(1, ref period, ref ratio));
            // The ratio peaks at the slab's own 0.2 s period, above 1.5.
            Assert.InRange(period, 0.19, 0.21);
            Assert.True(ratio > 1.5);
            Assert.Equal(ratio, siren.NodeSpecRatio(1, 0));
            Assert.Equal(double.NaN, siren.NodeSpecRatio(2, 0));
        }

        [Fact]
        public void AmplificationFactorIsTheSlabsPeakOverTheGrounds()
        {
            Siren siren = Opened();
            // The factor is zero before any analysis. Afterwards it is the slab's peak absolute
            // acceleration over the largest absolute ground value.
            Assert.Equal(0, siren.GetNLPOAmpFactor());
            siren.Analyse(1);
            double time = 0, peak = 0;
            siren.GetMaxNodalAccel(2, ref time, ref peak);
            Assert.Equal(Math.Abs(peak) / Ground.Max(Math.Abs), siren.GetNLPOAmpFactor(), 12);
        }

        [Fact]
        public void ExportsWriteResultsAndSpectra()
        {
            Siren siren = Opened();
            siren.Analyse(1);
            string path = Path.Combine(Dir, "out.csv");
            Assert.Equal(0, siren.ExportCSV(path, 2, 2));
            string[] lines = File.ReadAllLines(path);
            Assert.Equal("time,acceleration", lines[0]);
            // A header plus one row per sample gives 402 lines. Row 51 is sample 50 at 0.5 s, and
            // NodeAcceleration takes 51 for it, so its step index is one-based.
            Assert.Equal(402, lines.Length);
            Assert.Equal(Invariant($"0.5,{siren.NodeAcceleration(2, 51)}"), lines[51]);

            Assert.Equal(0, siren.ExportCSVResponseSpec(path, 2, 1, 4, 0.05));
            double[] periods = null, sd = null;
            siren.GenericRS(1, 1, 4, ref periods, ref sd);
            // The file holds one row per period of the type 4 spectrum, under the label SD.
            Assert.Equal(new[] { "period,SD" }.Concat(periods.Select((p, i) => Invariant($"{p},{sd[i]}"))), File.ReadAllLines(path));

            // The ground node's spectrum is the ground motion's own.
            Assert.Equal(0, siren.ExportCSVSpectralRatio(path, 1, 1, 0.05));
            lines = File.ReadAllLines(path);
            Assert.Equal("period,ratio", lines[0]);
            Assert.Equal(70, lines.Skip(1).Count(l => l.EndsWith(",1")));
        }

        [Fact]
        public void NothingIsMadeForAnUnknownModelNodeHistoryTypeSlotOrFile()
        {
            var siren = new Siren();
            string path = Path.Combine(Dir, "out.csv");
            Assert.True(siren.GenerateAbsAccRS(1, 1) < 0);
            Assert.True(siren.GenerateNodeSpecRatio(1) < 0);
            Assert.True(siren.ExportCSVResponseSpec(path, 2, 1, 0, 0.05) < 0);
            siren = Opened();
            double period = 0, value = 0;
            // Before anything is generated, the point getters fail.
            Assert.True(siren.GetAbsAccRSPoint(1, ref period, ref value) < 0);
            Assert.True(siren.GetNodeSpecRatio(1, ref period, ref value) < 0);
            Assert.True(siren.GetGenericRSPoint(0, 0, ref period, ref value) < 0);
            Assert.True(siren.GenerateAbsAccRS(0, 1) < 0);
            Assert.True(siren.GenerateAbsAccRS(1, 2) < 0);
            // Type 7 is past the last type, 6.
            Assert.True(siren.GenerateGenericRS(1, 1, 7) < 0);
            Assert.True(siren.ExportCSV(path, 0, 2) < 0);
            siren.Analyse(1);
            siren.GenerateGenericRS(1, 1, 0);
            // Point 70 is past the last index, 69.
            Assert.True(siren.GetGenericRSPoint(70, 0, ref period, ref value) < 0);
            Assert.True(siren.ExportCSV(path, 4, 2) < 0);
            Assert.True(siren.ExportCSV(path, 0, 9) < 0);
            Assert.True(siren.ExportCSVSpectralRatio(path, 9, 1, 0.05) < 0);
            Assert.True(siren.ExportCSVResponseSpec(path, 2, 1, -1, 0.05) < 0);
            Assert.True(siren.ExportCSV(Path.Combine(Dir, "none", "out.csv"), 0, 2) < 0);
            // None of the failed exports left a file behind.
            Assert.False(File.Exists(path));
            siren.CloseFile();
            // Closing also drops the generated spectrum.
            Assert.True(siren.GetGenericRSPoint(0, 0, ref period, ref value) < 0);
        }
    }
}
