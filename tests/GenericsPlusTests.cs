/*
 * Exercises the GenericsPlus helpers: Ruby-style RList operations, default reads of missing
 * indices and keys, binary round trips through a MemoryStream, and a Fiber that hands control back
 * at each yield. The fiber checks also cover a finished fiber and one aborted while waiting, and
 * what each leaves for the next fiber on the same pool thread.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GenericsPlus;
using Xunit;

namespace Tests
{
	public class GenericsPlusTests
	{
		/// <summary>
		/// Reads its fields in the order it writes them, so a round trip restores the item.
		/// </summary>
		class Item : IBinarizable
		{
			public int id;
			public string name;
			public void binary_write(BinaryWriter bw) { bw.Write(id); bw.Write(name); }
			public void binary_read(BinaryReader br) { id = br.ReadInt32(); name = br.ReadString(); }
		}

		[Fact]
		public void RList_ruby_operations_as_the_routes_use_them()
		{
			var list = new RList<int> { 1, 2, 3 };
			// rotate returns the first element and moves it to the end; shift then removes and
			// returns the new first element, leaving {3, 1}.
			Assert.Equal(1, list.rotate());
			Assert.Equal(new[] { 2, 3, 1 }, list);
			Assert.Equal(2, list.shift());
			Assert.Equal(new[] { 1, 3 }, list.reverse);
			// Reading past the end gives the default 0 without growing the list, while writing at
			// index 4 pads indices 2 and 3 with 0.
			Assert.Equal(0, list[7]);
			list[4] = 9;
			Assert.Equal(new[] { 3, 1, 0, 0, 9 }, list);
			// From_To takes inclusive indices and clips an end past the last one: 3 to 10 gives
			// indices 3 and 4.
			Assert.Equal(new[] { 1, 0 }, list.From_To(1, 2));
			Assert.Equal(new[] { 0, 9 }, list.From_To(3, 10));
			int stopped = -1;
			// The walk stops at the first callback that returns true, value 0 at index 2.
			list.EachWithIndexBreak((v, i) => { stopped = i; return v == 0; });
			Assert.Equal(2, stopped);
			Assert.Equal(0, new RList<int>().shift());

			// unshift prepends to an empty list and to one filled to its capacity.
			var empty = new RList<int>();
			empty.unshift(5);
			var full = new RList<int>(2) { 1, 2 };
			full.unshift(0);
			Assert.Equal(new[] { 5 }, empty);
			Assert.Equal(new[] { 0, 1, 2 }, full);
			var names = new RList<string> { null, "a", null, "b" };
			Assert.Equal(1, names.FindIndex("a"));
			// Compact moves the nulls to the end and keeps all four slots.
			names.Compact();
			Assert.Equal(new[] { "a", "b", null, null }, names);
			// 2^24 + 1 is no float: the larger key still wins.
			Assert.Equal(16777217L, new RList<long> { 16777216L, 16777217L }.Max_by(k => k));
		}

		[Fact]
		public void RDictionary_reads_missing_keys_as_default_and_survives_a_round_trip()
		{
			var dic = new RDictionary<int, Item>();
			dic[3] = new Item { id = 3, name = "three" };
			dic[5] = null;
			Assert.Null(dic[4]);
			var copy = new RDictionary<int, Item>();
			// The copy keeps the null value under key 5 as well as the key order.
			copy.binary_read(new BinaryReader(new MemoryStream(Bytes(bw => dic.binary_write(bw)))));
			Assert.Equal(new[] { 3, 5 }, copy.Keys);
			Assert.Equal("three", copy[3].name);
			Assert.Null(copy[5]);
		}

		[Fact]
		public void IOExtensions_keep_nulls_and_arrays_through_their_presence_flags()
		{
			Item[] items = { new Item { id = 1, name = "a" }, null };
			Item missing = null;
			string[][] texts = { new[] { "x", "y" } };
			byte[] data = Bytes(bw => { bw.Write(items); bw.Write(missing); bw.Write(new List<int> { 4, 5 }); bw.Write(texts); bw.Write((int[])null); });
			var br = new BinaryReader(new MemoryStream(data));
			Item[] items2 = null; Item missing2 = new Item(); List<int> ints = null; string[][] texts2 = null; int[] none = null;
			br.Read(ref items2); br.Read(ref missing2); br.Read(ref ints); br.Read(ref texts2); br.Read(ref none);
			Assert.Equal("a", items2[0].name);
			Assert.Null(items2[1]);
			// A value written as null is read back as null, replacing the object the variable
			// held.
			Assert.Null(missing2);
			Assert.Equal(new[] { 4, 5 }, ints);
			Assert.Equal("y", texts2[0][1]);
			// A null array is read back as an empty array.
			Assert.Empty(none);
			// The reads consume exactly the bytes that the writes produced.
			Assert.Equal(data.Length, br.BaseStream.Position);

			string[] strings = null;
			new BinaryReader(new MemoryStream(Bytes(bw => bw.Write(new[] { "x", null })))).Read(ref strings);
			// A null element in a string array becomes an empty string.
			Assert.Equal(new[] { "x", "" }, strings);
			// An element type with no binary form makes the write throw.
			Assert.ThrowsAny<System.Exception>(() => Bytes(bw => bw.Write(new List<object> { new object() })));
		}

		[Fact]
		public void Fiber_hands_control_back_once_a_frame()
		{
			var log = new List<string>();
			var fiber = new Fiber(() =>
			{
				for (int frame = 0; frame < 3; frame++) { log.Add("script " + frame); Fiber.yield(); }
			}, "script");
			// Each resume runs the action up to its next yield; the fourth finds it finished and
			// returns.
			for (int frame = 0; frame < 4; frame++) { fiber.resume(); log.Add("loop " + frame); }
			Assert.Equal(new[] { "script 0", "loop 0", "script 1", "loop 1", "script 2", "loop 2", "loop 3" }, log);
			// The two-second bound turns a resume that waits forever for a yield into a failure.
			Assert.True(Task.Run(() => fiber.resume()).Wait(2000), "resume of a finished fiber");

			// Neither a finished fiber nor one aborted while it waits leaves a signal behind for
			// the next fiber that its pool thread runs.
			fiber.abort();
			var looping = new Fiber(() => { while (true) Fiber.yield(); }, "looping");
			looping.resume();
			looping.abort();
			for (int i = 0; i < 3; i++)
			{
				bool ran = false;
				var next = new Fiber(() => { ran = true; Fiber.yield(); }, "next");
				// The pause gives a leftover signal time to start the action before its first
				// resume.
				Thread.Sleep(20);
				Assert.False(ran, "action ran before its first resume");
				next.resume();
				Assert.True(ran, "resume returned before the action ran");
			}
		}

		static byte[] Bytes(System.Action<BinaryWriter> write)
		{
			var ms = new MemoryStream();
			write(new BinaryWriter(ms));
			return ms.ToArray();
		}
	}
}
