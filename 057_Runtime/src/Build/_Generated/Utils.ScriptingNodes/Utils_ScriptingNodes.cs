/*
 * Exposes library helpers for compression, CRC, hashing, hex conversion and storage access as
 * separate action nodes for the CalmScript visual scripting system. Each node is a sealed class
 * whose private port fields, tagged with a name and description, are its whole interface; when the
 * graph runs it, OnExecuted reads the inputs through explicit casts or GetValue, makes one library
 * call and finishes. Value nodes store the call's return in an output port and then call
 * SetAsDone, while branch nodes end by choosing the true or false path. Storage nodes null-check
 * their target first and log an error when it is missing. No node reads another node's fields;
 * data moves between nodes only through connected ports.
 */
using System;
using System.IO;
using Math = System.Math;
using UnityEngine;
using Utils.Serialization;
using UObject = UnityEngine.Object;
using CalmScript;
using Utils.IO;

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// The first attribute argument is the menu path under which the node is listed, and the second
	/// is its tooltip. Overloads of one library method become separate classes: the class suffix
	/// counts from 0 while the shown label counts from #1, so CompressionCallCompress0 is "#1" and
	/// CompressionCallCompress1 is "#2".
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/Compression/Compression Compress #1", "Compresses data.")]
	internal sealed class CompressionCallCompress0 : CalmScript.ScriptAction
	{
		/// <summary>
		/// Runs once per activation: the explicit casts turn each port into its current value, the
		/// call's return goes into result, and then the node reports completion.
		/// </summary>
		protected override void OnExecuted()
		{
			// The result is assigned before SetAsDone, so the output already holds the compressed
			// bytes when the node signals that it is finished.
			result.Value = Compression.Compress((byte[])data, (CompressionLevel)level);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("data", "The data buffer to compress.")]
		private CalmScript.ArrayInputPort<byte> data = new CalmScript.ArrayInputPort<byte>();
        
		/// <summary>
		/// The default given here is the value a script sees when the level port is left
		/// unconnected and unedited. Both compress nodes use the same default.
		/// </summary>
		[CalmScript.ScriptPortAttribute("level", "The optional compression level.")]
		private CalmScript.InputPort<CompressionLevel> level = new CalmScript.InputPort<CompressionLevel>((CompressionLevel)9);
        
		[CalmScript.ScriptPortAttribute("result", "The compressed data.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This node adds offset and count ports, so a script can compress part of a buffer without
	/// first copying that part into a new array.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/Compression/Compression Compress #2", "Compresses data.")]
	internal sealed class CompressionCallCompress1 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			// Offset and count are forwarded exactly as given; this node does not check them
			// against the buffer length, so any range validation happens in Compression.Compress
			// or in the port attribute.
			result.Value = Compression.Compress((byte[])data, (int)offset, (int)count, (CompressionLevel)level);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("data", "The data buffer to compress.")]
		private CalmScript.ArrayInputPort<byte> data = new CalmScript.ArrayInputPort<byte>();
        
		/// <summary>
		/// AllowOnlyPositive marks the port for the scripting system. The value is still read as a
		/// plain int in OnExecuted, with no extra check.
		/// </summary>
		[CalmScript.AllowOnlyPositiveAttribute]
		[CalmScript.ScriptPortAttribute("offset", "The start offset in the buffer.")]
		private CalmScript.InputPort<int> offset = new CalmScript.InputPort<int>();
        
		[CalmScript.AllowOnlyPositiveAttribute]
		[CalmScript.ScriptPortAttribute("count", "The byte count.")]
		private CalmScript.InputPort<int> count = new CalmScript.InputPort<int>();
        
		[CalmScript.ScriptPortAttribute("level", "The optional compression level.")]
		private CalmScript.InputPort<CompressionLevel> level = new CalmScript.InputPort<CompressionLevel>((CompressionLevel)9);
        
		[CalmScript.ScriptPortAttribute("result", "The compressed data.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This node is the counterpart of the compress nodes: it turns a compressed buffer back into
	/// raw bytes and needs a size hint from the caller.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/Compression/Compression Decompress #1", "Decompresses data.")]
	internal sealed class CompressionCallDecompress0 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			// The int cast passes expectedSize through unchanged. Its meaning, including what a
			// value of 0 does, is decided inside Compression.Decompress.
			result.Value = Compression.Decompress((byte[])data, (int)expectedSize);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("data", "The compressed data.")]
		private CalmScript.ArrayInputPort<byte> data = new CalmScript.ArrayInputPort<byte>();
        
		/// <summary>
		/// Unlike the offset and count ports, this port is built with an explicit 0. A script that
		/// never sets it therefore sends 0 to Decompress.
		/// </summary>
		[CalmScript.ScriptPortAttribute("expectedSize", "The expected uncompressed data size.")]
		private CalmScript.InputPort<int> expectedSize = new CalmScript.InputPort<int>(0);
        
		[CalmScript.ScriptPortAttribute("result", "The uncompressed data.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This node is the ranged form of Decompress, so it exposes four inputs: the buffer, the start
	/// and length of the compressed part, and the expected output size.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/Compression/Compression Decompress #2", "Decompresses data.")]
	internal sealed class CompressionCallDecompress1 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			// The argument order must match the Compression.Decompress overload: data, offset,
			// count, then expectedSize. Swapping two int ports would still compile and would
			// silently pass the wrong values.
			result.Value = Compression.Decompress((byte[])data, (int)offset, (int)count, (int)expectedSize);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("data", "The compressed data.")]
		private CalmScript.ArrayInputPort<byte> data = new CalmScript.ArrayInputPort<byte>();
        
		[CalmScript.AllowOnlyPositiveAttribute]
		[CalmScript.ScriptPortAttribute("offset", "The start offset in the buffer.")]
		private CalmScript.InputPort<int> offset = new CalmScript.InputPort<int>();
        
		[CalmScript.AllowOnlyPositiveAttribute]
		[CalmScript.ScriptPortAttribute("count", "The byte count.")]
		private CalmScript.InputPort<int> count = new CalmScript.InputPort<int>();
        
		[CalmScript.ScriptPortAttribute("expectedSize", "The expected uncompressed data size.")]
		private CalmScript.InputPort<int> expectedSize = new CalmScript.InputPort<int>(0);
        
		[CalmScript.ScriptPortAttribute("result", "The uncompressed data.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This is the text overload. The node passes the string as given, and the conversion from
	/// characters to the bytes that are checksummed happens in CRC.ComputeCRC32.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/CRC/CRC Compute CRC-32 #1", "Computes the CRC-32 value for a text.")]
	internal sealed class CRCCallComputeCRC32_0 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			// The checksum is an unsigned 32-bit value, which is why the output port is typed uint
			// rather than int.
			result.Value = CRC.ComputeCRC32((string)text);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("text", "The text.")]
		private CalmScript.InputPort<string> text = new CalmScript.InputPort<string>();
        
		[CalmScript.ScriptPortAttribute("result", "The CRC-32 value.")]
		private CalmScript.OutputPort<uint> result = new CalmScript.OutputPort<uint>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This node and the "#3" node both carry the label "Computes the CRC-32 value for a byte
	/// buffer". The port list is the only difference: this one sums the whole array.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/CRC/CRC Compute CRC-32 #2", "Computes the CRC-32 value for a byte buffer.")]
	internal sealed class CRCCallComputeCRC32_1 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			result.Value = CRC.ComputeCRC32((byte[])data);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("data", "The data byte buffer.")]
		private CalmScript.ArrayInputPort<byte> data = new CalmScript.ArrayInputPort<byte>();
        
		[CalmScript.ScriptPortAttribute("result", "The CRC-32 value.")]
		private CalmScript.OutputPort<uint> result = new CalmScript.OutputPort<uint>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This node checksums only the part of the buffer selected by offset and count. As in the
	/// other ranged nodes, both values go straight to the library call.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/CRC/CRC Compute CRC-32 #3", "Computes the CRC-32 value for a byte buffer.")]
	internal sealed class CRCCallComputeCRC32_2 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			// The three arguments are passed positionally in the same buffer, offset, count order
			// that the ranged compression and hash nodes use.
			result.Value = CRC.ComputeCRC32((byte[])data, (int)offset, (int)count);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("data", "The data byte buffer.")]
		private CalmScript.ArrayInputPort<byte> data = new CalmScript.ArrayInputPort<byte>();
        
		[CalmScript.AllowOnlyPositiveAttribute]
		[CalmScript.ScriptPortAttribute("offset", "The offset inside the byte buffer to start from.")]
		private CalmScript.InputPort<int> offset = new CalmScript.InputPort<int>();
        
		[CalmScript.AllowOnlyPositiveAttribute]
		[CalmScript.ScriptPortAttribute("count", "The count of bytes.")]
		private CalmScript.InputPort<int> count = new CalmScript.InputPort<int>();
        
		[CalmScript.ScriptPortAttribute("result", "The CRC-32 value.")]
		private CalmScript.OutputPort<uint> result = new CalmScript.OutputPort<uint>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This node takes a file path instead of data, so the file is opened and read inside
	/// CRC.ComputeFileCRC32 while the node runs.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/CRC/CRC Compute File CRC-32", "Returns the CRC-32 value for a file.")]
	internal sealed class CRCCallComputeFileCRC32 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			// The path string is passed without being checked, so a missing or unreadable file is
			// handled, or raised, by ComputeFileCRC32 and not by this node.
			result.Value = CRC.ComputeFileCRC32((string)filePath);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("filePath", "The path to the file.")]
		private CalmScript.InputPort<string> filePath = new CalmScript.InputPort<string>();
        
		[CalmScript.ScriptPortAttribute("result", "The CRC-32 value.")]
		private CalmScript.OutputPort<uint> result = new CalmScript.OutputPort<uint>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// The SHA-1, SHA-256 and SHA-512 groups below share one pattern of three overloads each: text,
	/// whole buffer, and buffer with offset and count. Each overload maps to suffixes 0, 1 and 2 on
	/// the class names.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/HashUtils/HashUtils Compute SHA-1 #1", "Computes a SHA-1 hash.")]
	internal sealed class HashUtilsCallComputeSHA1_0 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			// The digest is returned as a raw byte array. To get text, the output can be wired
			// into the Bytes To Hex node.
			result.Value = HashUtils.ComputeSHA1((string)text);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("text", "The text.")]
		private CalmScript.InputPort<string> text = new CalmScript.InputPort<string>();
        
		[CalmScript.ScriptPortAttribute("result", "The hash.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This is the whole-buffer overload: the array from the ArrayInputPort is passed directly,
	/// with no range arguments.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/HashUtils/HashUtils Compute SHA-1 #2", "Computes a SHA-1 hash.")]
	internal sealed class HashUtilsCallComputeSHA1_1 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			result.Value = HashUtils.ComputeSHA1((byte[])buffer);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("buffer", "The byte buffer.")]
		private CalmScript.ArrayInputPort<byte> buffer = new CalmScript.ArrayInputPort<byte>();
        
		[CalmScript.ScriptPortAttribute("result", "The hash.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This is the ranged SHA-1 overload. Only the bytes chosen by offset and count reach
	/// HashUtils, so a caller can hash part of a larger array.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/HashUtils/HashUtils Compute SHA-1 #3", "Computes a SHA-1 hash.")]
	internal sealed class HashUtilsCallComputeSHA1_2 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			// The offset and count ports default to whatever InputPort<int> holds when it is built
			// with no argument. If they are left unset, that value is what HashUtils receives.
			result.Value = HashUtils.ComputeSHA1((byte[])buffer, (int)offset, (int)count);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("buffer", "The byte buffer.")]
		private CalmScript.ArrayInputPort<byte> buffer = new CalmScript.ArrayInputPort<byte>();
        
		[CalmScript.AllowOnlyPositiveAttribute]
		[CalmScript.ScriptPortAttribute("offset", "The start offset.")]
		private CalmScript.InputPort<int> offset = new CalmScript.InputPort<int>();
        
		[CalmScript.AllowOnlyPositiveAttribute]
		[CalmScript.ScriptPortAttribute("count", "The byte count.")]
		private CalmScript.InputPort<int> count = new CalmScript.InputPort<int>();
        
		[CalmScript.ScriptPortAttribute("result", "The hash.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This is the SHA-256 text overload. Its structure is the same as SHA-1 "#1"; only the
	/// HashUtils method it calls is different.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/HashUtils/HashUtils Compute SHA-256 #1", "Computes a SHA-256 hash.")]
	internal sealed class HashUtilsCallComputeSHA256_0 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			result.Value = HashUtils.ComputeSHA256((string)text);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("text", "The text.")]
		private CalmScript.InputPort<string> text = new CalmScript.InputPort<string>();
        
		[CalmScript.ScriptPortAttribute("result", "The hash.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This is the SHA-256 whole-buffer overload. The port is named "buffer" here, while the CRC
	/// and compression nodes call it "data".
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/HashUtils/HashUtils Compute SHA-256 #2", "Computes a SHA-256 hash.")]
	internal sealed class HashUtilsCallComputeSHA256_1 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			result.Value = HashUtils.ComputeSHA256((byte[])buffer);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("buffer", "The byte buffer.")]
		private CalmScript.ArrayInputPort<byte> buffer = new CalmScript.ArrayInputPort<byte>();
        
		[CalmScript.ScriptPortAttribute("result", "The hash.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This is the ranged SHA-256 overload. Its arguments are forwarded unchanged, just as in the
	/// other ranged nodes.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/HashUtils/HashUtils Compute SHA-256 #3", "Computes a SHA-256 hash.")]
	internal sealed class HashUtilsCallComputeSHA256_2 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			result.Value = HashUtils.ComputeSHA256((byte[])buffer, (int)offset, (int)count);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("buffer", "The byte buffer.")]
		private CalmScript.ArrayInputPort<byte> buffer = new CalmScript.ArrayInputPort<byte>();
        
		[CalmScript.AllowOnlyPositiveAttribute]
		[CalmScript.ScriptPortAttribute("offset", "The start offset.")]
		private CalmScript.InputPort<int> offset = new CalmScript.InputPort<int>();
        
		[CalmScript.AllowOnlyPositiveAttribute]
		[CalmScript.ScriptPortAttribute("count", "The byte count.")]
		private CalmScript.InputPort<int> count = new CalmScript.InputPort<int>();
        
		[CalmScript.ScriptPortAttribute("result", "The hash.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This is the SHA-512 text overload, and it completes the per-algorithm group of three.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/HashUtils/HashUtils Compute SHA-512 #1", "Computes a SHA-512 hash.")]
	internal sealed class HashUtilsCallComputeSHA512_0 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			result.Value = HashUtils.ComputeSHA512((string)text);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("text", "The text.")]
		private CalmScript.InputPort<string> text = new CalmScript.InputPort<string>();
        
		[CalmScript.ScriptPortAttribute("result", "The hash.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This is the SHA-512 whole-buffer overload. Its output port type is byte[], the same as for
	/// the other hash lengths.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/HashUtils/HashUtils Compute SHA-512 #2", "Computes a SHA-512 hash.")]
	internal sealed class HashUtilsCallComputeSHA512_1 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			result.Value = HashUtils.ComputeSHA512((byte[])buffer);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("buffer", "The byte buffer.")]
		private CalmScript.ArrayInputPort<byte> buffer = new CalmScript.ArrayInputPort<byte>();
        
		[CalmScript.ScriptPortAttribute("result", "The hash.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This is the ranged SHA-512 overload. It is the last of the nine hash nodes, which differ
	/// only in algorithm and in which inputs they expose.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/HashUtils/HashUtils Compute SHA-512 #3", "Computes a SHA-512 hash.")]
	internal sealed class HashUtilsCallComputeSHA512_2 : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			result.Value = HashUtils.ComputeSHA512((byte[])buffer, (int)offset, (int)count);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("buffer", "The byte buffer.")]
		private CalmScript.ArrayInputPort<byte> buffer = new CalmScript.ArrayInputPort<byte>();
        
		[CalmScript.AllowOnlyPositiveAttribute]
		[CalmScript.ScriptPortAttribute("offset", "The start offset.")]
		private CalmScript.InputPort<int> offset = new CalmScript.InputPort<int>();
        
		[CalmScript.AllowOnlyPositiveAttribute]
		[CalmScript.ScriptPortAttribute("count", "The byte count.")]
		private CalmScript.InputPort<int> count = new CalmScript.InputPort<int>();
        
		[CalmScript.ScriptPortAttribute("result", "The hash.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// Together with Hex To Bytes, this node converts between byte arrays and hexadecimal text. The
	/// two can sit on either side of a hash or CRC node to turn binary output into text and back.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/HexUtils/HexUtils Bytes To Hex", "Returns a hexadecimal string converted from a byte array.")]
	internal sealed class HexUtilsCallBytesToHex : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			// The whole array is converted with no range ports. The output string is stored as
			// returned, without trimming or changing its case.
			result.Value = HexUtils.BytesToHex((byte[])bytes);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("bytes", "The byte array.")]
		private CalmScript.ArrayInputPort<byte> bytes = new CalmScript.ArrayInputPort<byte>();
        
		[CalmScript.ScriptPortAttribute("result", "The hexadecimal string.")]
		private CalmScript.OutputPort<string> result = new CalmScript.OutputPort<string>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This node is the reverse of Bytes To Hex. How it handles an input with odd length or with
	/// characters that are not hex digits is decided by HexUtils.HexToBytes.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/HexUtils/HexUtils Hex To Bytes", "Returns a byte array converted from a hexadecimal string.")]
	internal sealed class HexUtilsCallHexToBytes : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			// The hex string goes straight into the call. Any exception that HexToBytes throws on
			// bad input passes out of OnExecuted before SetAsDone is reached.
			result.Value = HexUtils.HexToBytes((string)hex);
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("hex", "The hexadecimal string.")]
		private CalmScript.InputPort<string> hex = new CalmScript.InputPort<string>();
        
		[CalmScript.ScriptPortAttribute("result", "The byte array.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// The storage-entry getters share one shape: read the entry, copy a single property into
	/// result when the entry is present, and otherwise log an error and write a type-specific
	/// fallback. Every path ends in SetAsDone.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/IO/IStorageEntry/Get/Get IStorageEntry CRC", "Gets the crc from a storage entry.")]
	internal sealed class IStorageEntryGetCRC : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			// The port value is read into a local once, so the null check and the later property
			// read use the same object.
			IStorageEntry __entry__ = entry.GetValue();
			// An unconnected or empty entry port would cause a NullReferenceException on the
			// property read, so a missing entry takes the logging path instead.
			if (__entry__ != null)
			{
				result.Value = __entry__.CRC;
			}
			else
			{
				// The error is logged but the node still completes, so the graph goes on with the
				// fallback value rather than stopping here.
				base.LogError(
					"The input 'entry' has not been set.");
				// The fallback here is 0U, which is also a possible checksum value. Downstream
				// nodes cannot tell a real zero from a missing entry by the output alone.
				result.Value = 0U;
			}
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("entry", "The storage entry.")]
		private CalmScript.InputPort<IStorageEntry> entry = new CalmScript.InputPort<IStorageEntry>();
        
		/// <summary>
		/// The port is shown as "cRC" although the field is named result. Scripts bind by the
		/// attribute name, so renaming the field does not break saved graphs.
		/// </summary>
		[CalmScript.ScriptPortAttribute("cRC", "The resulting crc from the storage entry.")]
		private CalmScript.OutputPort<uint> result = new CalmScript.OutputPort<uint>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// As a branch action, this node reports the flag by choosing the true or false path instead of
	/// writing an output value.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/IO/IStorageEntry/Get/Get IStorageEntry IsSecured", "Gets the is secured from a storage entry.")]
	internal sealed class IStorageEntryGetIsSecured : CalmScript.BranchScriptAction
	{
		/// <summary>
		/// Every path calls either ExecuteOnTrue or ExecuteOnFalse, and no path calls SetAsDone,
		/// which is how a branch node completes.
		/// </summary>
		protected override void OnExecuted()
		{
			IStorageEntry __entry__ = entry.GetValue();
			if (__entry__ != null)
			{
				if (__entry__.IsSecured)
				{
					base.ExecuteOnTrue();
				}
				else
				{
					base.ExecuteOnFalse();
				}
			}
			else
			{
				base.LogError(
					"The input 'entry' has not been set.");
				// A missing entry goes to the false path, so downstream logic treats it as an
				// entry that is not secured, with only the logged error to show the difference.
				base.ExecuteOnFalse();
			}
		}

		[CalmScript.ScriptPortAttribute("entry", "The storage entry.")]
		private CalmScript.InputPort<IStorageEntry> entry = new CalmScript.InputPort<IStorageEntry>();
        
		[CalmScript.ScriptPortAttribute("isSecured", "The resulting is secured from the storage entry.")]
		private CalmScript.OutputPort<bool> result = new CalmScript.OutputPort<bool>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This node gets the entry's key string. The string can be fed into the IStorage key ports
	/// below to look up the same entry again.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/IO/IStorageEntry/Get/Get IStorageEntry Key", "Gets the key from a storage entry.")]
	internal sealed class IStorageEntryGetKey : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			IStorageEntry __entry__ = entry.GetValue();
			if (__entry__ != null)
			{
				result.Value = __entry__.Key;
			}
			else
			{
				base.LogError(
					"The input 'entry' has not been set.");
				// Null is the fallback for a missing entry, so a downstream node that uses the key
				// has to handle a null string.
				result.Value = null;
			}
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("entry", "The storage entry.")]
		private CalmScript.InputPort<IStorageEntry> entry = new CalmScript.InputPort<IStorageEntry>();
        
		[CalmScript.ScriptPortAttribute("key", "The resulting key from the storage entry.")]
		private CalmScript.OutputPort<string> result = new CalmScript.OutputPort<string>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This node gets the entry's timestamp as stored. The separate LastModifiedUtc node gives the
	/// UTC form of the same timestamp.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/IO/IStorageEntry/Get/Get IStorageEntry LastModified", "Gets the last modified from a storage entry.")]
	internal sealed class IStorageEntryGetLastModified : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			IStorageEntry __entry__ = entry.GetValue();
			if (__entry__ != null)
			{
				result.Value = __entry__.LastModified;
			}
			else
			{
				base.LogError(
					"The input 'entry' has not been set.");
				// DateTime.MinValue acts as the "no entry" marker. Comparing it with real dates
				// always puts it earliest, so it sorts before any entry that was present.
				result.Value = DateTime.MinValue;
			}
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("entry", "The storage entry.")]
		private CalmScript.InputPort<IStorageEntry> entry = new CalmScript.InputPort<IStorageEntry>();
        
		[CalmScript.ScriptPortAttribute("lastModified", "The last modified date from the storage entry.")]
		private CalmScript.OutputPort<DateTime> result = new CalmScript.OutputPort<DateTime>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This node is the same as the LastModified getter except for the property it reads. Both
	/// getters use the same MinValue fallback.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/IO/IStorageEntry/Get/Get IStorageEntry LastModifiedUtc", "Gets the last modified utc from a storage entry.")]
	internal sealed class IStorageEntryGetLastModifiedUtc : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			IStorageEntry __entry__ = entry.GetValue();
			if (__entry__ != null)
			{
				// The value is taken from the entry's own LastModifiedUtc property; no time zone
				// conversion happens in this node.
				result.Value = __entry__.LastModifiedUtc;
			}
			else
			{
				base.LogError(
					"The input 'entry' has not been set.");
				result.Value = DateTime.MinValue;
			}
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("entry", "The storage entry.")]
		private CalmScript.InputPort<IStorageEntry> entry = new CalmScript.InputPort<IStorageEntry>();
        
		[CalmScript.ScriptPortAttribute("lastModifiedUtc", "The last modified UTC date from the storage entry.")]
		private CalmScript.OutputPort<DateTime> result = new CalmScript.OutputPort<DateTime>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// The entry size is exposed as int, so the output port matches the type of the Size property.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/IO/IStorageEntry/Get/Get IStorageEntry Size", "Gets the size from a storage entry.")]
	internal sealed class IStorageEntryGetSize : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			IStorageEntry __entry__ = entry.GetValue();
			if (__entry__ != null)
			{
				result.Value = __entry__.Size;
			}
			else
			{
				base.LogError(
					"The input 'entry' has not been set.");
				// Zero is the fallback when the entry is missing, and it cannot be told apart from
				// an entry whose size is actually zero.
				result.Value = 0;
			}
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("entry", "The storage entry.")]
		private CalmScript.InputPort<IStorageEntry> entry = new CalmScript.InputPort<IStorageEntry>();
        
		[CalmScript.ScriptPortAttribute("size", "The resulting size from the storage entry.")]
		private CalmScript.OutputPort<int> result = new CalmScript.OutputPort<int>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// The IStorage nodes follow the entry getters, but they read the storage object from a port
	/// named "storage" and log a message that names that port.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/IO/IStorage/Get/Get IStorage Count", "Gets the entry count from a storage.")]
	internal sealed class IStorageGetCount : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			IStorage __storage__ = storage.GetValue();
			if (__storage__ != null)
			{
				result.Value = __storage__.Count;
			}
			else
			{
				base.LogError(
					"The input 'storage' has not been set.");
				// When no storage is connected, the count is reported as 0, the same value an
				// empty storage would give.
				result.Value = 0;
			}
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("storage", "The storage.")]
		private CalmScript.InputPort<IStorage> storage = new CalmScript.InputPort<IStorage>();
        
		[CalmScript.ScriptPortAttribute("count", "The storage entry count.")]
		private CalmScript.OutputPort<int> result = new CalmScript.OutputPort<int>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// IsModified becomes a choice of path: true when the storage reports changes, and false both
	/// when it does not and when no storage is connected.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/IO/IStorage/Get/Get IStorage IsModified", "Gets the is modified from an IStorage.")]
	internal sealed class IStorageGetIsModified : CalmScript.BranchScriptAction
	{
		protected override void OnExecuted()
		{
			IStorage __storage__ = storage.GetValue();
			if (__storage__ != null)
			{
				if (__storage__.IsModified)
				{
					base.ExecuteOnTrue();
				}
				else
				{
					base.ExecuteOnFalse();
				}
			}
			else
			{
				base.LogError(
					"The input 'storage' has not been set.");
				// Because the false path also covers a missing storage, a "save if modified" graph
				// built on this node simply skips saving when the port is empty.
				base.ExecuteOnFalse();
			}
		}

		[CalmScript.ScriptPortAttribute("storage", "The storage.")]
		private CalmScript.InputPort<IStorage> storage = new CalmScript.InputPort<IStorage>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// TotalSize is a long, unlike the int Count and entry Size, so the output port is typed long.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/IO/IStorage/Get/Get IStorage TotalSize", "Gets the total size from an IStorage.")]
	internal sealed class IStorageGetTotalSize : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			IStorage __storage__ = storage.GetValue();
			if (__storage__ != null)
			{
				result.Value = __storage__.TotalSize;
			}
			else
			{
				base.LogError(
					"The input 'storage' has not been set.");
			}
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("storage", "The storage.")]
		private CalmScript.InputPort<IStorage> storage = new CalmScript.InputPort<IStorage>();
        
		[CalmScript.ScriptPortAttribute("totalSize", "The resulting total size from the IStorage.")]
		private CalmScript.OutputPort<long> result = new CalmScript.OutputPort<long>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This node calls a method that returns nothing, so it has no output port. The storage port is
	/// its only input.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/IO/IStorage/IStorage Clear", "Clears out everything in the storage.")]
	internal sealed class IStorageCallClear : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			IStorage __storage__ = storage.GetValue();
			if (__storage__ != null)
			{
				// Clear runs on the connected storage; there is no confirmation step, and the node
				// completes as soon as Clear returns.
				__storage__.Clear();
			}
			else
			{
				base.LogError(
					"The input 'storage' has not been set.");
			}
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("storage", "The storage.")]
		private CalmScript.InputPort<IStorage> storage = new CalmScript.InputPort<IStorage>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This node reports whether the key exists by branching instead of writing an output, so a
	/// graph can guard Get Byte Data with it.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/IO/IStorage/IStorage Contains Key", "Returns if a specific storage key exists.")]
	internal sealed class IStorageCallContainsKey : CalmScript.BranchScriptAction
	{
		protected override void OnExecuted()
		{
			IStorage __storage__ = storage.GetValue();
			if (__storage__ != null)
			{
				// The key port's string is passed as given, including null, and ContainsKey
				// decides how that is handled.
				if (__storage__.ContainsKey((string)key))
				{
					base.ExecuteOnTrue();
				}
				else
				{
					base.ExecuteOnFalse();
				}
			}
			else
			{
				base.LogError(
					"The input 'storage' has not been set.");
				// A missing storage takes the same false path as a key that is not found. Only the
				// logged error shows that the storage itself was missing.
				base.ExecuteOnFalse();
			}
		}

		[CalmScript.ScriptPortAttribute("storage", "The storage.")]
		private CalmScript.InputPort<IStorage> storage = new CalmScript.InputPort<IStorage>();
        
		[CalmScript.ScriptPortAttribute("key", "The storage key.")]
		private CalmScript.InputPort<string> key = new CalmScript.InputPort<string>();
	}
}

namespace Utils.ScriptingNodes
{
	/// <summary>
	/// This node reads the bytes stored under a key. The result can be passed on to the decompress,
	/// hash or hex nodes.
	/// </summary>
	[CalmScript.ScriptNodeAttribute("Actions/Utils/IO/IStorage/IStorage Get Byte Data", "Returns byte data from a specific storage key.")]
	internal sealed class IStorageCallGetByteData : CalmScript.ScriptAction
	{
		protected override void OnExecuted()
		{
			IStorage __storage__ = storage.GetValue();
			if (__storage__ != null)
			{
				// What happens when the key is absent, whether null or an exception, is decided by
				// GetByteData; this node does not check the key first.
				result.Value = __storage__.GetByteData((string)key);
			}
			else
			{
				base.LogError(
					"The input 'storage' has not been set.");
				// When no storage is connected, result is set to null explicitly, so any byte
				// array left from an earlier run of this node is cleared.
				result.Value = null;
			}
			base.SetAsDone();
		}

		[CalmScript.ScriptPortAttribute("storage", "The storage.")]
		private CalmScript.InputPort<IStorage> storage = new CalmScript.InputPort<IStorage>();
        
		[CalmScript.ScriptPortAttribute("key", "The storage key.")]
		private CalmScript.InputPort<string> key = new CalmScript.InputPort<string>();
        
		[CalmScript.ScriptPortAttribute("result", "The data.")]
		private CalmScript.OutputPort<byte[]> result = new CalmScript.OutputPort<byte[]>();
	}
}
