/*
 * Checks how Siren opens, rejects, saves and closes a text model of node and element lines, and
 * how it reads acceleration time histories from CSV or plain text files. Each test writes its
 * inputs into the TempFiles folder, then asserts on the counts, levels, names and negative return
 * codes Siren reports. The save test reopens its own output to check that the format round-trips.
 */
using System.IO;
using Xunit;

namespace SirenNet.Tests
{
    public class ModelFileTests : TempFiles
    {
        /// <summary>
        /// Open must skip the blank line and the # remark. Levels follow the order the nodes are
        /// listed, not their last field: node 2 (10) is level 2 and node 5 (8) is level 3.
        /// </summary>
        private const string Model = "node 1 0 0\nnode 2 3.5 10 # first floor\n\nnode 5 7 8\n"
            + "element 1 1 2 1000 5\nelement 2 2 5 800 4\n";

        [Fact]
        public void OpenReadsNodesAndLevels()
        {
            var siren = new Siren();
            Assert.Equal(0, siren.NumNodes());
            // The history is loaded before Open so the test can show that Open drops it.
            siren.ReadCSVTimeHist(Write("quake.csv", "0,1\n0.1,2\n"));
            Assert.Equal(0, siren.Open(Write("m.txt", Model)));
            Assert.Equal(3, siren.NumNodes());
            Assert.Equal(1, siren.NodeLevel(1));
            Assert.Equal(3, siren.NodeLevel(5));
            Assert.Equal(1, siren.GetStepsBetweenOutput());
            Assert.Equal(0, siren.NumHist());
        }

        [Theory]
        [InlineData(null)]
        [InlineData("node 1 0 0\nnodes 2 3 10\n")]
        [InlineData("node 1 0\n")]
        [InlineData("node 1 0 0\n0 1\n")]
        [InlineData("node 1 0 0\nelement 1 1 2 10 1\n")]
        [InlineData("node 1 0 0\nnode 2 0 5\nelement 1 1 2 10 1\n")]
        public void OpenRejectsABadFileAndLeavesNoModel(string text)
        {
            var siren = new Siren();
            // A good model is opened first, so a failed Open is seen to discard it.
            siren.Open(Write("good.txt", Model));
            Assert.True(siren.Open(text == null ? Path.Combine(Dir, "none.txt") : Write("bad.txt", text)) < 0);
            Assert.Equal(0, siren.NumNodes());
            Assert.Equal(0, siren.NodeLevel(1));
        }

        [Fact]
        public void ReadsCsvAndTextTimeHistories()
        {
            var siren = new Siren();
            // The CSV header row is skipped. The text file splits on spaces or tabs and skips
            // blank lines.
            Assert.Equal(0, siren.ReadCSVTimeHist(Write("quake.csv", "time,acc\n0,0.1\n0.02,-0.3\n0.04,0.25\n")));
            Assert.Equal(0, siren.ReadTextFile(Write("wave.txt", "0.0  1\n\n0.5\t2\n")));
            Assert.Equal(2, siren.NumHist());
            Assert.Equal("quake", siren.GetTimeHistoryName(1));
            Assert.Equal(3, siren.GetNumberofTimeHistPoints(1));
            // Point indices are one-based: point 3 is the third data row, time 0.04.
            Assert.Equal(0.04, siren.GetPointTime(1, 3));
            Assert.Equal("wave", siren.GetTimeHistoryName(2));
            Assert.Equal(0.5, siren.GetPointTime(2, 2));
        }

        [Fact]
        public void BadTimeHistoriesAddNothing()
        {
            var siren = new Siren();
            siren.ReadCSVTimeHist(Write("quake.csv", "0,0.1\n0.02,-0.3\n"));
            // None of these adds a history: a missing file, a single data point, a non-numeric
            // time, a header in a text file, and time going back from 0.2 to 0.1.
            Assert.True(siren.ReadCSVTimeHist(Path.Combine(Dir, "none.csv")) < 0);
            Assert.True(siren.ReadCSVTimeHist(Write("one.csv", "t,a\n0,1\n")) < 0);
            Assert.True(siren.ReadCSVTimeHist(Write("word.csv", "t,a\n0,1\nx,2\n")) < 0);
            Assert.True(siren.ReadTextFile(Write("header.txt", "t a\n0 1\n0.1 2\n")) < 0);
            Assert.True(siren.ReadTextFile(Write("back.txt", "0 1\n0.2 2\n0.1 3\n")) < 0);
            Assert.Equal(1, siren.NumHist());
            Assert.True(siren.GetNumberofTimeHistPoints(2) < 0);
            // Histories are numbered from 1, so index 0 has an empty name.
            Assert.Equal("", siren.GetTimeHistoryName(0));
            Assert.True(siren.GetPointTime(1, 3) < 0);
        }

        [Fact]
        public void SaveWritesWhatOpenReadsBack()
        {
            var siren = new Siren();
            string path = Write("m.txt", Model + "output 2\nhistory near field\n0 0\n0.01 0.5\n");
            siren.Open(path);
            siren.ReadCSVTimeHist(Write("quake.csv", "0,0.1\n0.02,-0.3\n"));
            // SaveFile writes back to the opened path, so the CSV history becomes history 2 of
            // that file.
            Assert.Equal(0, siren.SaveFile());
            string copy = Path.Combine(Dir, "copy.txt");
            Assert.Equal(0, siren.SaveFileAs(copy));
            Assert.Contains("element 2 2 5 800 4", File.ReadAllText(copy));

            var reread = new Siren();
            Assert.Equal(0, reread.Open(path));
            Assert.Equal(3, reread.NumNodes());
            Assert.Equal(2, reread.NodeLevel(2));
            Assert.Equal(2, reread.GetStepsBetweenOutput());
            Assert.Equal("near field", reread.GetTimeHistoryName(1));
            Assert.Equal("quake", reread.GetTimeHistoryName(2));
            Assert.Equal(0.02, reread.GetPointTime(2, 2));
            string again = Path.Combine(Dir, "again.txt");
            reread.SaveFileAs(again);
            // A second save of the reread model must match the first exactly.
            Assert.Equal(File.ReadAllText(path), File.ReadAllText(again));

            // After SaveFileAs, SaveFile targets the copy, so deleting the copy and saving again
            // recreates it.
            File.Delete(copy);
            siren.SaveFile();
            Assert.True(File.Exists(copy));
        }

        [Fact]
        public void CloseForgetsTheModelAndNothingIsSavedWithoutOne()
        {
            var siren = new Siren();
            // With no model loaded, closing and both saves fail and write no file.
            Assert.True(siren.CloseFile() < 0);
            Assert.True(siren.SaveFile() < 0);
            Assert.True(siren.SaveFileAs(Path.Combine(Dir, "x.txt")) < 0);
            siren.Open(Write("m.txt", Model));
            siren.ReadCSVTimeHist(Write("quake.csv", "0,0.1\n0.02,-0.3\n"));
            Assert.Equal(0, siren.CloseFile());
            Assert.Equal(0, siren.NumNodes());
            Assert.Equal(0, siren.NumHist());
            Assert.True(siren.SaveFile() < 0);
            Assert.False(File.Exists(Path.Combine(Dir, "x.txt")));
        }
    }
}
