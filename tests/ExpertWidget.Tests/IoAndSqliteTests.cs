/*
 * Tests for the DalneLia file and database helpers. The JSON and XML serializers round-trip a
 * Sample, the zip helper extracts into a folder it must create, and the SQLite helper runs
 * parameterized writes and reads the rows back. Each test works inside its own TempFolder, which
 * the using declaration deletes when the test ends.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using DalneLia.IO;
using DalneLia.Sqlite;
using Microsoft.Data.Sqlite;
using Xunit;

namespace ExpertWidget.Tests
{
    public class Sample
    {
        public string Name { get; set; }
        public List<int> Values { get; set; }
    }

    public class IoAndSqliteTests
    {
        [Fact]
        public void JsonFileStream_RoundTripsFromPathAndStream_AndGivesDefaultForMissingFile()
        {
            using var dir = new TempFolder();
            // The sub folder does not exist yet, so the write below must create it before the
            // reads can succeed.
            var path = Path.Combine(dir.Path, "sub", "a.json");
            var stream = new JsonFileStream<Sample>();

            stream.WriteFile(new Sample { Name = "x", Values = new List<int> { 1, 2 } }, path);

            Assert.Equal(new[] { 1, 2 }, stream.ReadFile(path).Values);
            using (var fs = File.OpenRead(path))
            {
                Assert.Equal("x", stream.ReadFile(fs).Name);
            }
            Assert.Null(stream.ReadFile(dir.File("missing.json")));
            // The cast picks the Stream overload, because a bare null would match both ReadFile
            // overloads.
            Assert.Null(stream.ReadFile((Stream)null));
        }

        [Fact]
        public void XmlFileStream_RoundTripsAndThrowsForMissingFile()
        {
            using var dir = new TempFolder();
            var stream = new XmlFileStream<Sample>();

            stream.WriteFile(new Sample { Name = "y", Values = new List<int> { 3 } }, dir.File("a.xml"));

            var read = stream.ReadFile(dir.File("a.xml"));
            Assert.Equal("y", read.Name);
            Assert.Equal(new[] { 3 }, read.Values);
            // The JSON reader returns null for a missing file, but the XML reader lets the
            // FileNotFoundException escape.
            Assert.Throws<FileNotFoundException>(() => stream.ReadFile(dir.File("none.xml")));
        }

        [Fact]
        public void DotNetZipFile_UnzipsIntoFolderThatDoesNotExistYet()
        {
            using var dir = new TempFolder();
            var zipPath = dir.File("a.zip");
            // The archive is disposed at the end of this block, which finishes the zip before it
            // is unzipped below. The folder part of the entry name makes extraction create inner
            // as well.
            using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                using var writer = new StreamWriter(archive.CreateEntry("inner/b.txt").Open());
                writer.Write("hello");
            }
            var target = Path.Combine(dir.Path, "new", "folder");

            new DotNetZipFile().UnzipToDirectory(zipPath, target);

            Assert.Equal("hello", File.ReadAllText(Path.Combine(target, "inner", "b.txt")));
        }

        [Fact]
        public void SqliteHelper_WritesWithParametersAndReadsRowsBack()
        {
            using var dir = new TempFolder();
            // Pooling is off so that no pooled connection keeps t.db open when the folder is
            // deleted.
            var connection = "Data Source=" + dir.File("t.db") + ";Pooling=False";
            SqliteHelper.ExecuteNonQuery(connection, "CREATE TABLE T (Id INTEGER, Name TEXT)");
            // The apostrophe would break a query built by pasting text, so reading it back
            // unchanged shows that the values are bound as parameters.
            SqliteHelper.ExecuteNonQuery(connection, "INSERT INTO T (Id, Name) VALUES (@id, @name)",
                new SqliteParameter("@id", 7), new SqliteParameter("@name", "it's"));

            var rows = new List<(long, string)>();
            using (var reader = SqliteHelper.GetDataReader(connection, "SELECT Id, Name FROM T"))
            {
                while (reader.Read())
                {
                    rows.Add((reader.GetInt64(0), reader.GetString(1)));
                }
            }

            Assert.Equal(new[] { (7L, "it's") }, rows);
            Assert.Throws<SqliteException>(() => SqliteHelper.GetDataReader(connection, "SELECT * FROM Missing"));
        }
    }
}
