/*
 * Tests the hex dump layout, enum-to-text conversion, and the log writers, which write to a
 * RollingFile when given one and to the "TDLS" event log when given null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Minerex.Financial.Core.Logging.Common;
using Xunit;

public class UtilityTests
{
	[Fact]
	public void HexDumpGivesOneTextCharacterPerByteLinedUp()
	{
		// The prefix comes only before the first line. Offsets are hex (0010 after 16 bytes),
		// punctuation and spaces show as '.', and the short last line is padded so its text lines
		// up.
		string dump = Utility.FormatHexToString(Encoding.ASCII.GetBytes("Hello, World! #1abc"), "> ");
		string nl = Environment.NewLine;
		Assert.Equal(
			">   0000  48 65 6C 6C 6F 2C 20 57 6F 72 6C 64 21 20 23 31   Hello..World...1" + nl +
			"  0010  61 62 63                                          abc" + nl, dump);
	}

	[Fact]
	public void ConvertToStringNamesTheValueOrGivesItsNumber()
	{
		Assert.Equal("FileMode.Append", Utility.ConvertToString(FileMode.Append));
		// A value with no name in the enum comes back as its number only.
		Assert.Equal("99", Utility.ConvertToString((FileMode)99));
	}

	[Fact]
	public void WritersWriteToTheRollingFile()
	{
		string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "trace.log");
		RollingFile file = new RollingFile(log, 100000, 2);
		Utility.WriteError(new InvalidOperationException("boom"), "source.cs", file);
		Utility.WriteWarning("careful", file);
		Utility.WriteInfo("hello", file);
		file.Close();

		// Each entry starts with its type and "::", and WriteError puts the exception text and the
		// source on separate lines.
		Assert.Equal(new[] {
			"Error::System.InvalidOperationException: boom",
			"source.cs",
			"Warning::careful",
			"Information::hello" }, File.ReadAllLines(log));
	}

	[Fact]
	public void WritersWithoutFileWriteToTheEventLog()
	{
		string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		// Points the Mono event log at a fresh local directory so that only this test's entries
		// are read back.
		Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir);
		Utility.Dispose();
		Utility.WriteError("failed", null);
		Utility.WriteWarning("careful", null);
		Utility.WriteInfo("hello", null);
		Utility.Dispose();

		EventLogEntryCollection entries = new EventLog("TDLS").Entries;
		Assert.Equal(3, entries.Count);
		Assert.Equal("Minerex Distributed Logging Service", entries[0].Source);
		Assert.Equal(EventLogEntryType.Error, entries[0].EntryType);
		// Each message is a newline, then "TDLS: ", then the text, with the entry type matching
		// the writer.
		Assert.Equal(Environment.NewLine + "TDLS: failed", entries[0].Message);
		Assert.Equal(EventLogEntryType.Warning, entries[1].EntryType);
		Assert.Equal(Environment.NewLine + "TDLS: careful", entries[1].Message);
		Assert.Equal(EventLogEntryType.Information, entries[2].EntryType);
		Assert.Equal(Environment.NewLine + "TDLS: hello", entries[2].Message);
	}
}
