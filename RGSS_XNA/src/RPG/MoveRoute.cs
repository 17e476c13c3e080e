/*
 * Holds a move route, written and read as binary in this order: its repeat, skippable and wait
 * flags, then its list of move commands.
 */
using System;
using GenericsPlus;

namespace RPG
{
  [Serializable]
  public class MoveRoute : GenericsPlus.IBinarizable
  {
    public bool repeat = true;
    public bool skippable;
    public bool wait;
    /// <summary>
    /// A new route holds one default MoveCommand, whose types stays null until it is read.
    /// </summary>
    public MoveCommand[] list = new MoveCommand[] { new MoveCommand() };

    public MoveRoute()
    {

    }
    public MoveRoute(System.IO.BinaryReader br)
    {
      this.binary_read(br);
    }
    public void binary_read(System.IO.BinaryReader br)
    {
      this.repeat = br.ReadBoolean();
      this.skippable = br.ReadBoolean();
      this.wait = br.ReadBoolean();
      br.Read(ref this.list);
    }
    public void binary_write(System.IO.BinaryWriter bw)
    {
      bw.Write(this.repeat);
      bw.Write(this.skippable);
      bw.Write(this.wait);
      bw.Write(this.list);
    }
  }
}
