/*
 * Stores one event command: its code, its indent level and its arguments. On disk the arguments
 * are kept as one list per value type, plus a types array saying which list each argument comes
 * from. binary_read reads the code, indent, every typed list and types in a fixed order and then
 * calls DigestParameters. That call builds the flat parameters array the rest of the code indexes,
 * such as parameters[0] of a common event call. binary_write writes the typed lists and types
 * back, not parameters.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GenericsPlus;
using System.IO;
using RGSS_XNA;

namespace RPG
{
  public class EventCommand :IBinarizable
  {
    public int code;
    public int indent;
    public RList<int> ints;
    public RList<Int64> int64s;
    public RList<string> strings;
    public RList<bool> bools;
    public RList<RPG.SE> sEs;
    public RList<RPG.BGM> bGMs;
    public RList<RPG.BGS> bGSs;
    public RList<RPG.ME> mEs;
    public RList<MoveCommand> moveCommands;
    public RList<MoveRoute> moveRoutes;
    public RList<string[]> arrays;
    public RList<RGSS_XNA.Color> colors;
    public RList<RGSS_XNA.Tone> tones;

    public int[] types;
    /// <summary>
    /// parameters starts empty, so code that checks parameters.Length on an unread command finds
    /// zero rather than null. Only DigestParameters rebuilds it.
    /// </summary>
    public object[] parameters=new object[0];

    public EventCommand() { }
    public EventCommand(System.IO.BinaryReader br)
    {
      this.binary_read(br);
    }

    /// <summary>
    /// MemberwiseClone is shallow: the clone has its own code and indent and shares the parameter
    /// lists of the original.
    /// </summary>
    public object Clone()
    {
      return this.MemberwiseClone();
    }


    public void binary_read(System.IO.BinaryReader br)
    {
      this.code = br.ReadInt32();
      this.indent = br.ReadInt32();
      br.Read(ref this.ints);
      br.Read(ref this.int64s);
      br.Read(ref this.strings);
      br.Read(ref this.bools);
      br.Read(ref sEs);
      br.Read(ref bGMs);
      br.Read(ref bGSs);
      br.Read(ref mEs);
      br.Read(ref moveCommands);
      br.Read(ref moveRoutes);
      br.Read(ref arrays);
      br.Read(ref colors);
      br.Read(ref tones);
      br.Read(ref types);
      this.DigestParameters();
    }


    public void binary_write(System.IO.BinaryWriter bw)
    {
      bw.Write(this.code);
      bw.Write(this.indent);
      bw.Write(ints);
      bw.Write(int64s);
      bw.Write(strings);
      bw.Write(bools);
      bw.Write(sEs);
      bw.Write(bGMs);
      bw.Write(bGSs);
      bw.Write(mEs);
      bw.Write(moveCommands);
      bw.Write(moveRoutes);
      bw.Write(arrays);
      bw.Write(colors);
      bw.Write(tones);
      bw.Write(types);
    }

    /// <summary>
    /// parameters keeps the order of types: for types {0, 2}, the result is the value rotate
    /// returns from ints followed by the one from strings. The type numbers do not follow field
    /// order, since 9 is ME and 10 is BGS. A null types gives an empty array, and a type number
    /// outside 0 to 12 adds nothing.
    /// </summary>
    public void DigestParameters()
    {
      List<object> params_list = new List<object>();
      if (this.types!=null)
      for (int count = 0; count < types.Length; count++)
      {
        switch (this.types[count])
        {
          case 0: params_list.Add(ints.rotate()); break;
          case 1: params_list.Add(int64s.rotate()); break;
          case 2: params_list.Add(strings.rotate()); break;
          case 3: params_list.Add(bools.rotate()); break;
          case 4: params_list.Add(sEs.rotate()); break;
          case 5: params_list.Add(bGMs.rotate()); break;
          case 6: params_list.Add(moveCommands.rotate()); break;
          case 7: params_list.Add(moveRoutes.rotate()); break;
          case 8: params_list.Add(arrays.rotate()); break;
          case 9: params_list.Add(mEs.rotate()); break;
          case 10: params_list.Add(bGSs.rotate()); break;
          case 11: params_list.Add(colors.rotate()); break;
          case 12: params_list.Add(tones.rotate()); break;
        }
      }
      this.parameters = params_list.ToArray();
    }
  }
}
