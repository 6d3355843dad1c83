/*
 * Tests the shared helpers: loose value conversion, directory move, delete and copy, embedded
 * resources, week, quarter and year arithmetic, images, JSON and XML formatting, shell execution
 * and HandledException. The file-system tests work inside a TempFolder that is deleted on dispose.
 * The shell tests call /bin/sh, so they expect a Unix-like host.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using SELDANOR.Common.Time;
using Xunit;

namespace SELDANOR.Common.Tests
{
    public class CommonTests
    {
        [Fact]
        public void DataConverter_converts_loose_values()
        {
            // DBNull counts as missing, so the fallback 5 comes back; the next line uses the same
            // conversion as an extension on string.
            Assert.Equal(5, DataConverter.ToInt32(DBNull.Value, 5));
            Assert.Equal(12, "12".ToInt32(0));
            Assert.True(DataConverter.ToBoolean("1"));
            // An empty string yields null rather than a format error.
            Assert.Null(DataConverter.ToNullableGuid(""));
            // Trailing zeros are dropped, so 5.00m prints as "5".
            Assert.Equal("5", DataConverter.DecimalToString(5.00m));
            // The eight-digit form loses its leading FF pair, which leaves the six-digit #112233.
            Assert.Equal("#112233", DataConverter.ToColor("#FF112233"));
            // GetBytes and GetString must use the same encoding for the round trip to return
            // "abc".
            Assert.Equal("abc", DataConverter.GetString(DataConverter.GetBytes("abc")));
        }

        [Fact]
        public void MoveDirectory_with_trailing_separator_moves_every_file()
        {
            using (var tmp = new TempFolder())
            {
                tmp.Write("src/a.txt", "A");
                tmp.Write("src/sub/b.txt", "B");
                var target = Path.Combine(tmp.Path, "dst");

                // The source path ends in "/", and that must not shorten the relative paths
                // computed for the moved files.
                DirectoryHelper.MoveDirectory(Path.Combine(tmp.Path, "src") + "/", target);

                Assert.Equal("A", File.ReadAllText(Path.Combine(target, "a.txt")));
                Assert.Equal("B", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
                // Once everything has moved, the emptied source folder is removed too.
                Assert.False(Directory.Exists(Path.Combine(tmp.Path, "src")));
            }
        }

        [Fact]
        public void MoveDirectory_without_overwrite_keeps_source_of_skipped_files()
        {
            using (var tmp = new TempFolder())
            {
                var source = tmp.Write("src/a.txt", "new");
                tmp.Write("dst/a.txt", "old");

                // The target already holds a.txt, so a move without overwrite leaves it alone.
                DirectoryHelper.MoveDirectory(Path.Combine(tmp.Path, "src"), Path.Combine(tmp.Path, "dst"));

                Assert.Equal("old", File.ReadAllText(Path.Combine(tmp.Path, "dst", "a.txt")));
                // A skipped file is not deleted from the source, so its content stays where it
                // was.
                Assert.Equal("new", File.ReadAllText(source));
            }
        }

        [Fact]
        public void DeleteDirectory_keeps_exceptions_by_relative_path()
        {
            using (var tmp = new TempFolder())
            {
                tmp.Write("a.txt");
                tmp.Write("logs/old.txt");
                var kept = tmp.Write("keep/inner/k.txt");

                // The exception list uses a backslash relative path even on this host, and the
                // true result reports that something was kept.
                var hasException = DirectoryHelper.DeleteDirectory(tmp.Path, tmp.Path, new List<string> { @"keep\inner" });

                Assert.True(hasException);
                Assert.True(File.Exists(kept));
                Assert.False(File.Exists(Path.Combine(tmp.Path, "a.txt")));
                // A folder with no excepted path inside it, such as logs, is removed along with
                // its files.
                Assert.False(Directory.Exists(Path.Combine(tmp.Path, "logs")));
            }
        }

        [Fact]
        public void CopyDirectory_copies_tree_and_reports_missing_source()
        {
            using (var tmp = new TempFolder())
            {
                tmp.Write("src/sub/b.txt", "B");
                FileHelper.CopyDirectory(Path.Combine(tmp.Path, "src"), Path.Combine(tmp.Path, "copy"));
                Assert.Equal("B", File.ReadAllText(Path.Combine(tmp.Path, "copy", "sub", "b.txt")));

                // A missing source is reported as DirectoryNotFoundException, with a message
                // saying so.
                var ex = Assert.Throws<DirectoryNotFoundException>(() => FileHelper.CopyDirectory(Path.Combine(tmp.Path, "missing"), Path.Combine(tmp.Path, "x")));
                Assert.Contains("Source directory does not exist", ex.Message);
            }
        }

        [Fact]
        public void AssemblyHelper_reads_embedded_resource_of_caller()
        {
            // The resource is named by its project path, Content/sample.txt, and looked up in the
            // calling assembly; Trim absorbs a trailing newline in the file.
            Assert.Equal("Hello from an embedded resource", AssemblyHelper.GetAssemblyResourceContent("Content/sample.txt").Trim());
            Assert.Equal("SELDANOR.Common.Tests", AssemblyHelper.GetCurrentAssemblyName());
        }

        [Fact]
        public void AssemblyHelper_extracts_resource_into_the_callers_temp_folder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "SELDANOR.Common.Tests");
            var name = "extract-" + Guid.NewGuid().ToString("N") + ".txt";
            // The temporary folder is the system temp path plus the calling assembly's name.
            Assert.Equal(folder, AssemblyHelper.GetCurrentAssemblyTemporaryFolderPath());
            // A mistyped resource name first: the right one must still be extracted afterwards.
            AssemblyHelper.GetResourceTemporaryLocationFilePath("SELDANOR.Common.Tests.Content.missing.txt", name);
            // Both calls use the same target file name, so the failed lookup before it must leave
            // nothing that stops this extraction.
            var path = AssemblyHelper.GetResourceTemporaryLocationFilePath("SELDANOR.Common.Tests.Content.sample.txt", name);
            try
            {
                Assert.Equal(Path.Combine(folder, name), path);
                Assert.Equal("Hello from an embedded resource", File.ReadAllText(path).Trim());
            }
            finally
            {
                // The extracted file sits in a shared temp folder, so it is removed even when an
                // assertion fails.
                File.Delete(path);
            }
        }

        [Fact]
        public void YearHelper_counts_52_or_53_weeks_under_the_four_day_rule()
        {
            // InvariantCulture is read-only; the clone can take the Monday start and the four-day
            // rule.
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.DateTimeFormat.CalendarWeekRule = CalendarWeekRule.FirstFourDayWeek;
            culture.DateTimeFormat.FirstDayOfWeek = DayOfWeek.Monday;
            // The years end on every day of the week; 2015, 2020 and 2026 (ending on a Thursday) have 53 weeks.
            var years = new[] { 2015, 2018, 2019, 2020, 2021, 2022, 2023, 2024, 2025, 2026 };
            Assert.Equal(new[] { 53, 52, 52, 53, 52, 52, 52, 52, 52, 53 }, years.Select(y => YearHelper.GetWeeksInYear(y, culture)));
        }

        [Fact]
        public void Time_helpers_give_week_month_quarter_and_year_bounds()
        {
            var culture = CultureInfo.GetCultureInfo("ro-RO");
            // ro-RO weeks start on Monday, so Wednesday 15 May 2024 maps to Monday 13 May.
            Assert.Equal(new DateTime(2024, 5, 13), WeekHelper.GetFirstDateOfWeek(new DateTime(2024, 5, 15), culture));
            // 2024 is a leap year, so February ends on the 29th; Date strips any time part.
            Assert.Equal(new DateTime(2024, 2, 29), MonthHelper.GetLastDateOfMonth(2024, 2).Date);
            Assert.Equal(Quarter.Second, QuarterHelper.GetQuarter(5));
            // Month 4 belongs to the second quarter, which starts on 1 April.
            Assert.Equal(new DateTime(2024, 4, 1), QuarterHelper.GetStartOfQuarter(2024, QuarterHelper.GetQuarter(4)));
            // A quarter ends at the last millisecond of its final day, here 23:59:59.999 on 31
            // December.
            Assert.Equal(new DateTime(2024, 12, 31, 23, 59, 59, 999), QuarterHelper.GetEndOfQuarter(2024, Quarter.Fourth));
            Assert.Equal(new DateTime(2024, 1, 1), YearHelper.GetFirstDateOfYear(2024));
            var period = new TimePeriod(new DateTime(2024, 1, 1), new DateTime(2024, 1, 10));
            // The 1–10 January period lies within the range 1 December to 1 February, and that
            // relation is reported as Inside.
            Assert.Equal(TimePeriodRelation.Inside, period.GetRelation(new DateTime(2023, 12, 1), new DateTime(2024, 2, 1)));
        }

        [Fact]
        public void ImageHelper_reads_size_and_makes_thumbnail()
        {
            using (var tmp = new TempFolder())
            {
                var file = Path.Combine(tmp.Path, "image.png");
                using (var bitmap = new Bitmap(400, 200))
                {
                    bitmap.Save(file, ImageFormat.Png);
                }

                // Width and height come back as written, 400 by 200.
                Assert.Equal(new Size(400, 200), ImageHelper.GetDimensions(file));
                using (var ms = new MemoryStream(File.ReadAllBytes(file)))
                using (var thumbnail = ImageHelper.CreateThumbnail(ms, 100, 100))
                {
                    // Fitting 400x200 into 100x100 keeps the 2:1 ratio: the width is limited to
                    // 100, and the height becomes 200 * 100 / 400 = 50.
                    Assert.Equal(new Size(100, 50), thumbnail.Size);
                }
            }
        }

        [Fact]
        public void Json_and_xml_are_pretty_printed()
        {
            // The output is spread over several lines, with a space after each colon.
            var json = "{\"a\":1,\"b\":[1,2]}".PrettyPrintJson();
            Assert.Contains("\"a\": 1", json);
            Assert.Contains("\n", json);
            // Whitespace-only input gives an empty string rather than a parse error.
            Assert.Equal(string.Empty, JsonHelper.PrettyPrintJson(" "));

            var xml = XmlHelper.PrettyPrintXML("<a><b x=\"1\" y=\"2\"/></a>");
            Assert.Contains("\n", xml);
            Assert.Contains("<b", xml);
        }

        [Fact]
        public void Shell_runs_program_and_streams_output()
        {
            var lines = new List<string>();
            // sh prints two lines and exits with 3; each stdout line reaches the callback, and the
            // exit code is returned.
            var code = Shell.ExecuteShellCommand("/bin/sh", "-c \"echo one; echo two; exit 3\"", o => lines.Add(o.Message));

            Assert.Equal(3, code);
            Assert.Equal(new[] { "one", "two" }, lines);
        }

        [Fact]
        public void Shell_reads_large_stderr_without_blocking()
        {
            // 200 KB on stderr fill the pipe before stdout ends; stderr is raised as an exception.
            var ex = Assert.Throws<Exception>(() => Shell.ExecuteShellCommand("/bin/sh", "-c \"head -c 200000 /dev/zero | tr '\\\\000' e 1>&2; echo done\""));
            // The whole stderr text becomes the exception message, so its length equals the 200000
            // bytes written.
            Assert.Equal(200000, ex.Message.Length);
        }

        [Fact]
        public void HandledException_keeps_code_and_formats_message()
        {
            Assert.Equal(123, new HandledException("Invalid license", 123).Code);
            // Extra arguments are applied to the message as a format string.
            Assert.Equal("No package at x", new HandledException("No package at {0}", "x").Message);
            // A message that cannot be parsed as a format string is kept as given, and the
            // argument is not used.
            Assert.Equal("bad {", new HandledException("bad {", "ignored").Message);
        }
    }
}
