/*
 * Checks which per-parent area files the preprocessor writes from a map tree export, and which
 * exceptions it raises when the export or the areas folder is absent. Every test goes through Run,
 * which builds a temporary folder and calls the entry point with no arguments.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Parser.Tests
{
    // Runs the program's own Main in a fresh game folder, as a user does from that folder.
    // The tests share the process's current folder, so they stay in this one class.
    public class ProgramTests
    {
        /// <summary>
        /// Type 1 maps (World, Town) act as parents, while type 2 maps are areas. The ids are out
        /// of order, one entry has neither id nor parent_map, and Cave points at parent 1000, which
        /// no map has.
        /// </summary>
        const string Export = "<MapTree><TreeMap><maps>"
            + "<MapInfo id=\"0001\"><name>World</name><parent_map>0</parent_map><type>1</type></MapInfo>"
            + "<MapInfo id=\"0007\"><name>Sea</name><parent_map>1</parent_map><type>2</type>"
            + "<area_rect><Rect><l>2</l><t>3</t><r>10</r><b>8</b></Rect></area_rect></MapInfo>"
            + "<MapInfo id=\"0003\"><name>Town</name><parent_map>1</parent_map><type>1</type></MapInfo>"
            + "<MapInfo><name>NoId</name><type>2</type></MapInfo>"
            + "<MapInfo id=\"0004\"><name>Market</name><parent_map>3</parent_map><type>2</type>"
            + "<area_rect><Rect><l>0</l><t>0</t><r>5</r><b>4</b></Rect></area_rect></MapInfo>"
            + "<MapInfo id=\"0002\"><name>Lake</name><parent_map>1</parent_map><type>2</type></MapInfo>"
            + "<MapInfo id=\"0005\"><name>Cave</name><parent_map>1000</parent_map><type>2</type></MapInfo>"
            + "</maps></TreeMap></MapTree>";

        static string Run(string export, bool withAreasFolder)
        {
            string game = Directory.CreateTempSubdirectory().FullName;
            if (export != null)
                File.WriteAllText(Path.Combine(game, "RPG_RT.emt"), export);
            if (withAreasFolder)
                Directory.CreateDirectory(Path.Combine(game, "Text", "areas"));
            Directory.SetCurrentDirectory(game);
            try
            {
                // The entry point gets an empty argument array.
                Assembly.Load("RPG_RT_Map_Preprocessor").EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the inner exception so Assert.Throws sees the program's own exception
                // type instead of the reflection wrapper.
                throw e.InnerException;
            }
            return game;
        }

        [Fact]
        public void WritesEachParentsAreasInFileOrder()
        {
            string areas = Path.Combine(Run(Export, true), "Text", "areas");

            // Names are sorted because GetFiles gives no fixed order, and the entry without
            // parent_map adds no file.
            Assert.Equal(new[] { "map1.txt", "map1000.txt", "map3.txt" }, Directory.GetFiles(areas).Select(Path.GetFileName).OrderBy(f => f));
            // Sea comes before Lake as in the export, although its id is 7 and Lake's is 2. Lake
            // has no area_rect, so it gets four zeros for l, t, r and b.
            Assert.Equal("Sea;2;3;10;8\nLake;0;0;0;0\n", File.ReadAllText(Path.Combine(areas, "map1.txt")));
            Assert.Equal("Market;0;0;5;4\n", File.ReadAllText(Path.Combine(areas, "map3.txt")));
            // Parent 1000 has no map entry but still gets its own file.
            Assert.Equal("Cave;0;0;0;0\n", File.ReadAllText(Path.Combine(areas, "map1000.txt")));
        }

        [Fact]
        public void FailsWithoutExportOrAreasFolder()
        {
            Assert.Throws<FileNotFoundException>(() => Run(null, true));
            Assert.Throws<DirectoryNotFoundException>(() => Run(Export, false));
            // The current folder is now the second run's folder, and holding only the export shows
            // that the failed run wrote nothing.
            Assert.Single(Directory.GetFileSystemEntries(Directory.GetCurrentDirectory()));
        }
    }
}
