/*
 * Tests RollingFile: size rolls rotating through numbered .N.old files, a second run carrying on
 * that rotation, keeping lines when a roll fails, throwing on an open failure during construction,
 * and timed rolls that stop once the file is closed.
 */
using System;
using System.IO;
using System.Threading;
using Minerex.Financial.Core.Logging.Common;
using Xunit;

public class RollingFileTests
{
	static string NewLogPath()
	{
		// Each test gets its own directory, two levels that do not yet exist, so writing the log
		// must create them.
		return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "sub", "trace.log");
	}

	[Fact]
	public void RollsBySizeKeepingOldFilesInRotation()
	{
		string log = NewLogPath();
		RollingFile file = new RollingFile(log, 10, 3);
		for(int i = 0; i < 5; i++)
			file.WriteLine("line" + i);
		file.Close();

		// line0..line4 each fill a file: 0,1,2 go to .0/.1/.2.old, line3 overwrites .0.old
		Assert.Equal("line4", File.ReadAllText(log).Trim());
		Assert.Equal("line3", File.ReadAllText(log + ".0.old").Trim());
		Assert.Equal("line1", File.ReadAllText(log + ".1.old").Trim());
		Assert.Equal("line2", File.ReadAllText(log + ".2.old").Trim());
		Assert.False(File.Exists(log + ".3.old"));
		// OldFilePath names the last old file written, and NextRollTime stays at DateTime.MaxValue
		// when no roll time was given.
		Assert.Equal(log + ".0.old", file.OldFilePath);
		Assert.Equal(DateTime.MaxValue, file.NextRollTime);
	}

	[Fact]
	public void SecondRunKeepsEarlierLogAndCarriesRotationOn()
	{
		string log = NewLogPath();
		RollingFile first = new RollingFile(log, 10, 3);
		for(int i = 0; i < 5; i++)
		{
			first.WriteLine("line" + i);
			// Sleeping between writes keeps the old files' times apart, so which one is newest is
			// clear.
			Thread.Sleep(20);
		}
		first.Close();

		// .0.old is the newest old file, so the earlier log goes to .1.old, the oldest
		RollingFile second = new RollingFile(log, 1000, 3);
		second.WriteLine("line5");
		second.Close();

		Assert.Equal("line4", File.ReadAllText(log + ".1.old").Trim());
		Assert.Equal("line3", File.ReadAllText(log + ".0.old").Trim());
		Assert.Equal("line5", File.ReadAllText(log).Trim());
		// The earlier log went to slot 1, which is now the current roll number.
		Assert.Equal(1, second.CurrentRollNum);
	}

	[Fact]
	public void FailedRollKeepsTheLogsLines()
	{
		string log = NewLogPath();
		RollingFile file = new RollingFile(log, 10, 2);
		file.WriteLine("line0");
		// A directory in the place of the next old file makes the roll fail
		Directory.CreateDirectory(log + ".0.old");
		file.WriteLine("line1");
		file.Close();

		// Both lines stay in the log file itself instead of being lost.
		Assert.Equal(new[] { "line0", "line1" }, File.ReadAllLines(log));
	}

	[Fact]
	public void FailureToOpenWhileInitializingThrows()
	{
		string log = NewLogPath();
		// A directory in the place of the log file makes the open fail, which the constructor
		// turns into ApplicationException.
		Directory.CreateDirectory(log);
		Assert.Throws<ApplicationException>(() => new RollingFile(log, 1000, 2));
	}

	[Fact]
	public void RollsByTime()
	{
		string log = NewLogPath();
		DateTime before = DateTime.Now;
		RollingFile file = new RollingFile(log, 1000, 2, TimeSpan.FromSeconds(1));
		DateTime firstRoll = file.NextRollTime;
		// The first roll is one span after construction.
		Assert.InRange(firstRoll, before.AddSeconds(1), DateTime.Now.AddSeconds(1));
		file.WriteLine("early");
		// Polls for up to about 5 seconds (100 × 50 ms) until the timer moves NextRollTime on.
		for(int i = 0; i < 100 && file.NextRollTime == firstRoll; i++)
			Thread.Sleep(50);
		file.WriteLine("late");
		file.Close();

		// A timed roll moves the roll time on by exactly one span from the previous one.
		Assert.Equal(firstRoll.AddSeconds(1), file.NextRollTime);
		Assert.Equal("early", File.ReadAllText(log + ".0.old").Trim());
		Assert.Equal("late", File.ReadAllText(log).Trim());

		// A closed file is not reopened by the timer
		Thread.Sleep(1500);
		Assert.False(File.Exists(log + ".1.old"));
		Assert.Equal("late", File.ReadAllText(log).Trim());
	}
}
