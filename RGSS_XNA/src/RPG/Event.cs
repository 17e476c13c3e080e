/*
 * Holds a map event as a list of pages, each with its trigger, movement settings, graphic,
 * activation condition and command list, and writes and reads all of them as binary. Each class
 * writes its fields in a fixed order and reads them back in that same order, with nested pages,
 * routes, graphics and conditions passed to the BinaryReader and BinaryWriter extension calls in
 * turn. OptimizeCommonEvents on an event passes the common event table to every page. Each page
 * then replaces every call command (code 117) with copies of the called common event's commands
 * and rebuilds its list so it ends with one empty closing command.
 */
using System;
using System.Collections.Generic;
using GenericsPlus;
using System.IO;

namespace RPG
{
  [Serializable]
  public class Event:IBinarizable,ICloneable
  {
    public int id;
    public int x;
    public int y;
    public bool isFixed;
    public string name = "";
    /// <summary>
    /// A new event starts with one default page, and reading replaces this array with the stored
    /// pages.
    /// </summary>
    public Page[] pages = new Page[] { new Page()};
    public bool toDraw = true;
    /// <summary>
    /// temp is neither written nor read, so an event built from a stream always has it false.
    /// </summary>
    public bool temp;

    public Event(System.IO.BinaryReader br)
    {
      this.binary_read(br);
    }
    /// <summary>
    /// The stream has no field tags, so this order must match binary_write exactly: id, x, y,
    /// isFixed, toDraw, pages, then name.
    /// </summary>
    public void binary_read(System.IO.BinaryReader br)
    {
      this.id = br.ReadInt32();
      this.x = br.ReadInt32();
      this.y = br.ReadInt32();
      this.isFixed = br.ReadBoolean();
      this.toDraw = br.ReadBoolean();
      br.Read(ref this.pages);
      name = br.ReadString();
    }
    public Event() { }

    internal void OptimizeCommonEvents(CommonEvent[] cevents)
    {
      foreach (var page in pages)
        page.OptimizeCommonEvents(cevents);
    }
    
    public void binary_write(System.IO.BinaryWriter bw)
    {
      bw.Write(this.id);
      bw.Write(this.x);
      bw.Write(this.y);
      bw.Write(this.isFixed);
      bw.Write(this.toDraw);
      bw.Write(this.pages);
      bw.Write(name);
    }

    /// <summary>
    /// MemberwiseClone copies only the reference to pages. The clone and the original share the
    /// same Page objects, so editing a page through one changes both.
    /// </summary>
    public object Clone()
    {
      return this.MemberwiseClone();
    }

    [Serializable]
    public class Page :IBinarizable
    {
      /// <summary>
      /// condition, graphic and move_route start as default objects, so a page built with Page()
      /// has no null members before it is read.
      /// </summary>
      public Condition condition=new Condition();
      public Graphic graphic = new Graphic();
      public int trigger;
      public bool step_anime;
      public int move_frequency = 3;
      public int priority_type;
      public bool walk_anime = true;
      public int move_speed = 3;
      public bool through;
      public int move_type;
      public bool direction_fix;
      /// <summary>
      /// list starts empty, while OptimizeCommonEvents always leaves at least one command, the
      /// closing one.
      /// </summary>
      public EventCommand[] list = new EventCommand[] { };
      public MoveRoute move_route = new MoveRoute();

      public Page()
      {

      }

      public Page(System.IO.BinaryReader br)
      {
        this.binary_read(br);
      }
      /// <summary>
      /// The scalar settings are read first and the nested list, route, graphic and condition last,
      /// the same order binary_write uses.
      /// </summary>
      public void binary_read(System.IO.BinaryReader br)
      {
        this.trigger = br.ReadInt32();
        this.step_anime = br.ReadBoolean();
        this.move_frequency = br.ReadInt32();
        this.priority_type = br.ReadInt32();
        this.walk_anime = br.ReadBoolean();
        this.move_speed = br.ReadInt32();
        this.through = br.ReadBoolean();
        this.move_type = br.ReadInt32();
        this.direction_fix = br.ReadBoolean();
        br.Read(ref this.list);
        br.Read(ref this.move_route);
        br.Read(ref this.graphic);
        br.Read(ref this.condition);
      }

      public void binary_write(System.IO.BinaryWriter bw)
      {
        bw.Write(this.trigger);
        bw.Write(this.step_anime);
        bw.Write(this.move_frequency);
        bw.Write(this.priority_type);
        bw.Write(this.walk_anime);
        bw.Write(this.move_speed);
        bw.Write(this.through);
        bw.Write(this.move_type);
        bw.Write(this.direction_fix);
        bw.Write(this.list);
        bw.Write(this.move_route);
        bw.Write(this.graphic);
        bw.Write(this.condition);
      }

      
      /// <summary>
      /// The search restarts from the start after each splice, so calls inside an inlined common
      /// event are expanded as well. Example: list [A indent 0, call 117 indent 1, end 0] with
      /// common event list [B indent 0, end 0] becomes [A, B indent 1, end indent 1, end]. After
      /// filtering it becomes [A, B indent 1, new end].
      /// </summary>
      public void OptimizeCommonEvents(CommonEvent[] commonevents)
      {
        RList<EventCommand> EventList = new RList<EventCommand>(this.list);
        
        while (true)
        {
          int index = EventList.FindIndex(ce => ce.code == 117);
          if (index < 0)
            break;
          // parameters[0] of a call holds the index into commonevents. The cast unboxes it, so it
          // must hold a boxed int.
          EventCommand command = EventList[index];

          int indent = EventList[index].indent;

          // The indent offset is applied to clones, which holds copies of the commands, and clones
          // is inserted, so the common event's own commands keep their indent.
          EventCommand[] clones = Array.ConvertAll(commonevents[(int)command.parameters[0]].list, ce => (EventCommand)ce.Clone());
          foreach (EventCommand clone in clones)
            clone.indent += indent;
          // The call is removed before the copies go in at its position, so the commands after it
          // shift right by clones.Length.
          EventList.RemoveAt(index);
          EventList.InsertRange(index, clones);
        }

        // Every code-0 command is dropped here, including those carried in from common events.
        // Then one fresh EventCommand with code 0 and indent 0 is appended, so the list ends with
        // exactly one.
        List<EventCommand> kept = new List<EventCommand>();
        foreach (EventCommand com in EventList)
          if (com.code != 0)
            kept.Add(com);
        kept.Add(new EventCommand());
        
        this.list = kept.ToArray();
      }

      [Serializable]
      public class Condition:IBinarizable
      {
        public bool switch1_valid;
        public bool switch2_valid;
        public bool variable_valid;
        public bool self_switch_valid;
        public bool item_valid;
        public bool actor_valid;

        public int switch1_id = 1;
        public int switch2_id = 1;
        public int variable_id = 1;
        public int variable_value;
        /// <summary>
        /// self_switch_ch goes through BinaryWriter.Write(char) and ReadChar, which encode it with
        /// the stream's text encoding, so the reader and writer must use the same encoding.
        /// </summary>
        public char self_switch_ch = 'A';
        public int item_id = 1;
        public int actor_id = 1;

        public Condition()
        {

        }
        public Condition(System.IO.BinaryReader br)
        {
          this.binary_read(br);
        }
        public void binary_read(System.IO.BinaryReader br)
        {
          this.switch1_valid = br.ReadBoolean();
          this.switch2_valid = br.ReadBoolean();
          this.variable_valid = br.ReadBoolean();
          this.self_switch_valid = br.ReadBoolean();
          this.item_valid = br.ReadBoolean();
          this.actor_valid = br.ReadBoolean();
          this.switch1_id = br.ReadInt32();
          this.switch2_id = br.ReadInt32();
          this.variable_id = br.ReadInt32();
          this.variable_value = br.ReadInt32();
          this.self_switch_ch = br.ReadChar();
          this.item_id = br.ReadInt32();
          this.actor_id = br.ReadInt32();
        }
        public void binary_write(System.IO.BinaryWriter bw)
        {
          bw.Write(this.switch1_valid);
          bw.Write(this.switch2_valid);
          bw.Write(this.variable_valid);
          bw.Write(this.self_switch_valid);
          bw.Write(this.item_valid);
          bw.Write(this.actor_valid);
          bw.Write(this.switch1_id);
          bw.Write(this.switch2_id);
          bw.Write(this.variable_id);
          bw.Write(this.variable_value);
          bw.Write(this.self_switch_ch);
          bw.Write(this.item_id);
          bw.Write(this.actor_id);
        }
      }
      [Serializable]
      public class Graphic:IBinarizable
      {
        public int tile_id;
        public string character_name = "";
        public int character_index;
        public int direction = 2;
        public int pattern;
        public Graphic()
        {

        }
        public Graphic(System.IO.BinaryReader br)
        {
          this.binary_read(br);
        }
        public void binary_read(System.IO.BinaryReader br)
        {
          this.tile_id = br.ReadInt32();
          // character_name is written as a length-prefixed string by BinaryWriter.Write(string),
          // which throws on null, so it must not be null when writing.
          this.character_name = br.ReadString();
          this.character_index = br.ReadInt32();
          this.direction = br.ReadInt32();
          this.pattern = br.ReadInt32();
        }
        public void binary_write(System.IO.BinaryWriter bw)
        {
          bw.Write(this.tile_id);
          bw.Write(this.character_name);
          bw.Write(this.character_index);
          bw.Write(this.direction);
          bw.Write(this.pattern);
        }
      }
      
    }
  }
}
