/*
 * Stores one step of a move route as a code and its arguments, serialized like event commands: one
 * list per value type plus a types array. DigestParameters turns these into the parameters array
 * right after binary_read. It has no indent and accepts only type numbers 0 to 7.
 */
using System;
using System.Collections.Generic;
using GenericsPlus;

namespace RPG
{
  [Serializable]
  public class MoveCommand :IBinarizable
  {
    public int code;
    public RList<int> ints;
    public RList<Int64> int64s;
    public RList<string> strings;
    public RList<bool> bools;
    public RList<RPG.SE> sEs;
    public RList<RPG.BGM> bGMs;
    public RList<RPG.MoveCommand> moveCommands;
    public RList<RPG.MoveRoute> moveRoutes;

    public int[] types;
    public object[] parameters=new object[0];

    public MoveCommand(System.IO.BinaryReader br)
    {
      this.binary_read(br);
    }
    public void binary_read(System.IO.BinaryReader br)
    {
      this.code = br.ReadInt32();
      br.Read(ref this.ints);
      br.Read(ref this.int64s);
      br.Read(ref this.strings);
      br.Read(ref this.bools);
      br.Read(ref this.sEs);
      br.Read(ref this.bGMs);
      br.Read(ref this.moveCommands);
      br.Read(ref this.moveRoutes);
      // types is read last and must not be null here, because DigestParameters takes its Length
      // without a check.
      br.Read(ref this.types);
      this.DigestParameters();
    }

    public MoveCommand()
    {

    }

    public void binary_write(System.IO.BinaryWriter bw)
    {
      bw.Write(this.code);
      bw.Write(ints);
      bw.Write(int64s);
      bw.Write(strings);
      bw.Write(bools);
      bw.Write(sEs);
      bw.Write(bGMs);
      bw.Write(moveCommands);
      bw.Write(moveRoutes);
      bw.Write(types);
    }

    public void DigestParameters()
    {
      List<object> params_list = new List<object>();
      for (int count = 0; count < this.types.Length; count++)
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
          // Any type number outside 0 to 7 stops the read with an exception, while EventCommand
          // skips such a number.
          default: throw new Exception("Typo in ingresso non è dotato di un case adeguato");
        }
      }
      this.parameters = params_list.ToArray();
    }

  }
}
