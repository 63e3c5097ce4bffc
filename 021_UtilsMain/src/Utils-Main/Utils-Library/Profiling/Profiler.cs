/*
 * Builds a tree of named timing samples. BeginRoot starts timing the root entry, each
 * BeginSample/EndSample pair pushes and pops a named child under the current entry, and EndRoot
 * stops the root. One static current pointer is shared by every call, so begins and ends must nest
 * strictly. A repeated sample name under the same parent reuses one entry, so its ticks and run
 * counts add up across runs. The Summarize methods walk the tree recursively and print a
 * fixed-width table of each entry's share of root time, run count, and total, average and self
 * time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Utils.Profiling
{
	public static class Profiler
	{
		/// <summary>
		/// Initialize fills the queue with this many entries so BeginSample can reuse them; once
		/// the queue is empty, new entries are allocated.
		/// </summary>
		const int PreAllocatedEntries				= 100000;

		const char TabCharacter						= ' ';
		const int TabCharsPerLevel					= 1;
		/// <summary>
		/// Every public method carries a Conditional attribute on this symbol, so calls to them are
		/// dropped, arguments included, from any calling code built without it defined.
		/// </summary>
		private const string EnableDefineName = "UTILS_PROFILER";

		/// <summary>
		/// totalTicks and runCount add up over every run of the sample, while stopwatch only times
		/// the run in progress.
		/// </summary>
		sealed class Entry
		{
			public Entry parent;
			public string name;

			public long totalTicks;
			public int runCount;
            public Stopwatch stopwatch = new Stopwatch();

			public Dictionary<string, Entry> children = new Dictionary<string, Entry>();
		}

		/// <summary>
		/// root stays null until the first BeginRoot; current is null whenever no root is open.
		/// </summary>
		static Entry root;
		static Queue<Entry> availableEntries;
		static Entry current;

		/// <summary>
		/// Initializes the profiler.
		/// </summary>
		static void Initialize()
		{
			// Returns early so a repeat call cannot discard an existing tree.
			if(root != null)
				return;

			root = new Entry();
			root.name = "root";

			availableEntries = new Queue<Entry>(PreAllocatedEntries);
			
			for(int i=0;i<PreAllocatedEntries;i++)
				availableEntries.Enqueue(new Entry());
		}

		static void SummarizeWriter(StreamWriter writer)
		{
			// Starting at -1 puts the root's children at depth 0, matching the indentation
			// PrintEntryChilds uses.
			int maxNameLength = GetLongestEntryName(root, -1);
			// 11 is the length of the "Sample Name" header, so the column is never narrower than
			// its title.
			if(maxNameLength < 11)
				maxNameLength = 11;

			PrintLine(writer, maxNameLength);
			string sFormat = "| {0,-" + maxNameLength.ToString() + "} | {1,10} | {2,10} | {3,10} | {4,16} | {5,16} | {6,16} |";
			writer.WriteLine(string.Format(sFormat, "Sample Name", "Percentage", "Self Perc", "Run Count", "Total Time", "Avg Time", "Self Time"));
			PrintLine(writer, maxNameLength);

			PrintEntryChilds(root, 0, writer, maxNameLength);

			PrintLine(writer, maxNameLength);

			writer.Flush();
		}

		static int GetLongestEntryName(Entry entry, int tabIndex)
		{
			// Adds one character per level of indentation: "Load" at depth 0 gives 4, and its
			// child "Parse" at depth 1 gives 6.
			int maxLength = entry.name.Length + tabIndex;

			foreach(Entry e in entry.children.Values)
			{
				int len = GetLongestEntryName(e, tabIndex + 1);
				if(len > maxLength)
					maxLength = len;
			}

			return maxLength;
		}

		/// <summary>
		/// Prints a line where the width of the columns are specific.
		/// </summary>
		/// <param name="maxNameLength">
		/// The maximum widht of the column containing the sample name.
		/// </param>
		static void PrintLine(StreamWriter writer, int maxNameLength)
		{
			writer.Write('+');
			writer.Write(' ');
			writer.Write(new string('-', maxNameLength));
			// The dashes after the name width match the fixed widths of the other six columns in
			// the format strings.
			writer.WriteLine("-+------------+------------+------------+------------------+------------------+------------------+");
		}

		/// <summary>
		/// Prints an entry of the profiler and its children.
		/// </summary>
		static void PrintEntry(Entry entry, int tabIndex, StreamWriter writer, int maxNameLength)
		{
			writer.Write('|');
			writer.Write(' ');

			// Format the entry for a nice and readable output.
			if(tabIndex > 0)
			{
				string tabs = new string(' ', tabIndex);
				writer.Write(tabs);
			}

			long totalChildrenTicks = 0;
			foreach(Entry e in entry.children.Values)
				totalChildrenTicks += e.totalTicks;

			// Self time is what remains after subtracting direct children: 400 total ticks with
			// children totalling 150 gives 250.
			long myTicks = entry.totalTicks - totalChildrenTicks;

			// Both figures are relative to the root's accumulated ticks: with the root at 1000,
			// the numbers above give 40% total and 25% self.
			double totalTime = ((double)entry.totalTicks * 100.0) / (double)root.totalTicks;
			double myTiming = ((double)myTicks * 100.0) / (double)root.totalTicks;

			TimeSpan totalRunTime = TimeSpan.FromTicks(entry.totalTicks);
			// Integer division: 1001 ticks over 2 runs gives an average of 500 ticks.
			TimeSpan averageRunTime = TimeSpan.FromTicks(entry.totalTicks / entry.runCount);
			TimeSpan ownRunTime = TimeSpan.FromTicks(myTicks);

			// The indentation already written is taken off the padding so later columns line up:
			// width 12 at depth 2 pads the name to 10.
			int maxRowLength = maxNameLength - tabIndex;
			string sType = "{0,-" + maxRowLength.ToString() + "} | {1,10:00.00000} | {2,10:00.00000} | {3,10} | {4,16} | {5,16} | {6,16} |";
			writer.WriteLine(string.Format(sType, entry.name, totalTime, myTiming, entry.runCount, totalRunTime, averageRunTime, ownRunTime));

			// print the next level for this entry
			PrintEntryChilds(entry, tabIndex + 1, writer, maxNameLength);
		}

		/// <summary>
		/// Prints all child entries of the specified entry.
		/// </summary>
		static void PrintEntryChilds(Entry entry, int tabIndex, StreamWriter writer, int maxNameLength)
		{
			foreach(Entry child in entry.children.Values)
			{
				PrintEntry(child, tabIndex, writer, maxNameLength);
			}
		}

		/// <summary>
		/// Begins a new root for the profiler.
		/// </summary>
		[System.Diagnostics.Conditional(EnableDefineName)]
        [DebuggerStepThrough]
		public static void BeginRoot()
		{
			if(root == null)
				Initialize();

			// A non-null current means the previous root was never ended; the call is rejected and
			// the open state is left unchanged.
			if(current != null)
			{
				Logging.LogError("[Utils-Profiler] You must call EndRoot before calling BeginRoot again.\n" +
					"Wrap your code around a try-finally to make sure that EndRoot is always called for each BeginRoot.");
				return;
			}

			current = root;

			// Only the current run is timed; earlier runs are already added to totalTicks.
			root.stopwatch.Reset();
			root.stopwatch.Start();
		}

		/// <summary>
		/// Ends a root in the profiler.
		/// </summary>
		[System.Diagnostics.Conditional(EnableDefineName)]
        [DebuggerStepThrough]
		public static void EndRoot()
		{
			if(root == null)
			{
				Logging.LogError("[Utils-Profiler] Mismatch between the amount of BeginRoot and EndRoot for profiler.");
				return;
			}

			root.stopwatch.Stop();
			root.runCount++;
			root.totalTicks += root.stopwatch.Elapsed.Ticks;

			// An unmatched sample still open at this point is reported, but current is cleared
			// anyway so the next BeginRoot can proceed.
			if(current != root)
				Logging.LogError("[Utils-Profiler] Mismatch between the amount of BeginRoot and EndRoot for profiler.");

			current = null;
		}

		/// <summary>
		/// Begins a new sample for the profiler.
		/// </summary>
		[System.Diagnostics.Conditional(EnableDefineName)]
        [DebuggerStepThrough]
		public static void BeginSample(string sampleName)
		{
			if(sampleName == null)
				throw new ArgumentNullException("sampleName");

			if(current != null)
			{
				Entry entry;
				// The lookup uses only the current entry's children, so the same name under a
				// different parent becomes a separate entry.
				if(current.children.TryGetValue(sampleName, out entry) == false)
				{
					// create an entry
					if(availableEntries.Count > 0)
					{
						entry = availableEntries.Dequeue();
					}
					else
					{
						// not the best situtation, as we don't have pre-allocated an entry.
						// but lets allow it anyways.
						entry = new Entry();
					}

					current.children.Add(sampleName, entry);
					entry.parent = current;
					entry.name = sampleName;
				}
				
				current = entry;
				entry.stopwatch.Reset();
				entry.stopwatch.Start();
			}
			else
			{
				Logging.LogError("[Utils-Profiler] BeginRoot must be called before sampling using the profiler.");
				return;
			}
		}

		/// <summary>
		/// Ends a sample in the profiler.
		/// </summary>
		[System.Diagnostics.Conditional(EnableDefineName)]
        [DebuggerStepThrough]
		public static void EndSample()
		{
			if(current != null)
			{
				current.stopwatch.Stop();
				current.runCount++;
				current.totalTicks += current.stopwatch.Elapsed.Ticks;

				// Pops to the parent, so the next EndSample closes the enclosing sample.
				current = current.parent;

				// A null parent means the entry just ended was the root itself, so EndSample was
				// called more times than BeginSample.
				if(current == null)
				{
					Logging.LogError("[Utils-Profiler] Mismatch between the amount of BeginSample and EndSample for profiler.");
					return;
				}
			}
			else
			{
				Logging.LogError("[Utils-Profiler] Mismatch between the amount of BeginSample and EndSample for profiler.");
				return;
			}
		}

		/// <summary>
		/// Summarizes the profiler results to a file.
		/// </summary>
		[System.Diagnostics.Conditional(EnableDefineName)]
        [DebuggerStepThrough]
		public static void Summarize(string filePath)
		{
			if(filePath == null)
				throw new ArgumentNullException("filePath");

			// File.Create replaces any existing file at the path.
			using(FileStream fileStream = File.Create(filePath))
			{
				using(StreamWriter writer = new StreamWriter(fileStream, Encoding.UTF8))
				{
					SummarizeWriter(writer);
				}
			}
		}

		/// <summary>
		/// Summarizes the profiler results to the given stream.
		/// </summary>
		[System.Diagnostics.Conditional(EnableDefineName)]
        [DebuggerStepThrough]
		public static void Summarize(Stream stream)
		{
			if(stream == null)
				throw new ArgumentNullException("stream");
			if(stream.CanWrite == false)
				throw new ArgumentException("The stream cannot be written to.", "stream");

			// Disposing this writer also closes the caller's stream.
			using(StreamWriter writer = new StreamWriter(stream, Encoding.UTF8))
			{
				SummarizeWriter(writer);
			}
		}

		/// <summary>
		/// Summarizes the profiler results to the log.
		/// </summary>
		[System.Diagnostics.Conditional(EnableDefineName)]
        [DebuggerStepThrough]
		public static void SummarizeToLog()
		{
			using(MemoryStream stream = new MemoryStream())
			{
				using(StreamWriter writer = new StreamWriter(stream, Encoding.UTF8))
				{
					// SummarizeWriter flushes the writer, which puts the whole table in the memory
					// stream before ToArray reads it.
					SummarizeWriter(writer);

					byte[] buffer = stream.ToArray();
					Logging.LogInfo(Encoding.UTF8.GetString(buffer));
				}
			}
		}
	}
}
