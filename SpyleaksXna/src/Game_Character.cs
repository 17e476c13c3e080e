/*
 * Simulates one map character's position, facing, movement and walking animation, frame by frame.
 * Each character keeps a tile position (x, y) and a finer real position at 256 units per tile.
 * Move and jump methods change the tile position at once, and update() then slides the real
 * position toward it, so moving stays true until the two agree. update() runs the physical step
 * first, then one decision (a pending wait, a forced route, or self movement chosen by move_type),
 * then the animation counter. Passability checks read Globals.game_map and Globals.game_player,
 * and custom routes step through move_route.list one command per stopped frame.
 */
using System;
using System.Linq;
using RGSS_XNA;
using GenericsPlus;

using Game_Direction   = Spyleaks_Xna.Direction;

namespace Spyleaks_Xna {
	partial class Game_Character {
		// Public
		public int id, x, y, real_x, real_y, tile_id;
		public string character_name;
		public int character_index, opacity, blend_type, direction, pattern;
		public bool move_route_forcing;
		public int priority_type;
		public bool through;
		public int bush_depth;
		public int animation_id;
		public int balloon_id;
		public bool transparent;
		public int zoom_y;
		public bool move_failed, is_player;
		// Protected
		bool _use_visibility_as_passability;
		/// <summary>
		/// -1 marks that save_direction has not been called, so restore_direction leaves the facing
		/// alone.
		/// </summary>
		protected int saved_direction = -1;
		/// <summary>
		/// Frames from the start of a jump to the top of its arc; a jump lasts twice this many
		/// frames.
		/// </summary>
		protected int jump_peak;
		protected int original_direction;
		protected int original_pattern;
		protected int move_type;
		protected int move_speed;
		protected int move_frequency;
		protected int move_route_index;
		protected int original_move_route_index;
		protected bool walk_anime;
		protected bool step_anime;
		protected bool direction_fix;
		/// <summary>
		/// Grows by 1 or 1.5 per frame; update_animation steps the pattern once it passes 18 - 2 *
		/// speed.
		/// </summary>
		protected float anime_count;
		/// <summary>
		/// Frames spent standing still; it gates self movement and is reset by steps, jumps and
		/// accepted turns.
		/// </summary>
		protected int stop_count;
		protected int jump_count;
		/// <summary>
		/// Frames left to idle from a Wait route command; while positive, no route or self-movement
		/// decision is made.
		/// </summary>
		protected int wait_count;
		protected bool locked;
		/// <summary>
		/// Facing saved by lock_ for unlock to restore; 0 means none, and set_direction ignores 0.
		/// </summary>
		protected int prelock_direction;
		protected RPG.MoveRoute move_route;
		protected RPG.MoveRoute original_move_route;

		/// <summary>
		/// Puts the character at tile 0,0 with speed 4 and frequency 6; move_route stays null, so a
		/// route must be assigned before move_type_custom runs.
		/// </summary>
		public virtual void initialize() {
			id = 0;
			x = 0;
			y = 0;
			real_x = 0;
			real_y = 0;
			tile_id = 0;
			character_name = "";
			character_index = 0;
			opacity = 255;
			blend_type = 0;
			direction = 2;
			pattern = 1;
			move_route_forcing = false;
			priority_type = 1;
			through = false;
			bush_depth = 0;
			animation_id = 0;
			balloon_id = 0;
			transparent = false;
			original_direction = 2;
			original_pattern = 1;
			move_type = 0;
			move_speed = 4;
			move_frequency = 6;
			move_route = null;
			move_route_index = 0;
			original_move_route = null;
			original_move_route_index = 0;
			walk_anime = true;
			step_anime = false;
			direction_fix = false;
			anime_count = 0;
			stop_count = 0;
			jump_count = 0;
			jump_peak = 0;
			wait_count = 0;
			locked = false;
			prelock_direction = 0;
			move_failed = false;
			is_player = false;
			zoom_y = 1;
		}

		/// <summary>
		/// True while the real position differs from the tile position times 256; a step sets the
		/// tile first and real follows over later frames.
		/// </summary>
		public bool moving {get{ return (real_x != x * 256 || real_y != y * 256); }}

		public bool jumping { get { return jump_count > 0; } }

		public virtual bool stopping { get {return (!moving && !jumping);} }

		public virtual bool dash { get { return false; } }
		
		public virtual bool debug_through { get { return false; } }

		/// <summary>
		/// Resets the animation counter and, when either animation mode is on, returns to pattern
		/// 1.
		/// </summary>
		public void straighten() {
			if (walk_anime || step_anime) {
				pattern = 1;
			}
			anime_count = 0;
		}
		
		/// <summary>
		/// Only the first forced route saves the current route and index, so nested forces still
		/// restore the route that ran before any forcing. The first command is tried at once, in
		/// this same frame, if the character is stopping.
		/// </summary>
		public void force_move_route(RPG.MoveRoute move_route) {
			if (original_move_route == null) {
				original_move_route = this.move_route;
				original_move_route_index = this.move_route_index;
			}
			this.move_route = move_route;
			this.move_route_index = 0;
			this.move_route_forcing = true;
			this.prelock_direction = 0;
			this.wait_count = 0;
			move_type_custom();
		}

		public virtual bool pos(int x, int y) {
			return this.x == x && this.y == y;
		}

		/// <summary>
		/// A character with through set never counts as occupying its tile here.
		/// </summary>
		public bool pos_nt(int x, int y) {
			return pos(x, y) && !through;
		}

		/// <summary>
		/// Checks run in order: off-map tiles are blocked, through or debug_through then passes
		/// everything, and only after that are tile and character collisions tested, by visibility
		/// or by passability depending on _use_visibility_as_passability.
		/// </summary>
		public bool passable (int x, int y) {
			if (!Globals.game_map.valid(x, y))	return false;
			if (this.through || this.debug_through)	return true;
			if (_use_visibility_as_passability) {
				if (!map_visible(x, y))	return false;
				if (collide_with_characters_visibility(x, y))	return false;
			} else {
				if (!map_passable(x, y))	return false;
				if (collide_with_characters(x, y))	return false;
			}
			return true;
		}
		
		/// <summary>
		/// Tile passability comes from the map, but character collisions use the visibility
		/// variant, which also ignores events in visibility mode.
		/// </summary>
		public bool test_passable(int x, int y) {
			if (!Globals.game_map.valid(x, y))	return false;
			if (this.through || this.debug_through)	return true;
			if (!map_passable(x, y))	return false;
			if (collide_with_characters_visibility(x, y))	return false;
			return true;
		}
		
		public virtual bool map_passable(int x, int y) {
			return Globals.game_map.passable(x, y);
		}
		
		public virtual bool map_visible(int x, int y) {
			return Globals.game_map.visible(x, y);
		}

		/// <summary>
		/// Same rules as collide_with_characters, except events switched to
		/// visibility-as-passability are skipped along with through events.
		/// </summary>
		public bool collide_with_characters_visibility(int x, int y) {
			foreach (Game_Event event_ in Globals.game_map.events_xy(x, y)) {
				if (event_.through || event_._use_visibility_as_passability)	continue;
				if (this is Game_Event)	return true;
				if (event_.priority_type == 1)	return true;
			}
			if (this.priority_type == 1) {
				if (Globals.game_player.pos_nt(x, y))	return true;
			}
			return false;
		}

		/// <summary>
		/// An event is blocked by any non-through event on the tile; any other character only by
		/// events with priority_type 1. A character with priority_type 1 is also blocked by the
		/// player standing there without through.
		/// </summary>
		public bool collide_with_characters(int x, int y) {
			foreach(Game_Event event_ in Globals.game_map.events_xy(x, y)) {
				if (event_.through)	continue;
				if (this is Game_Event)	return true;
				if (event_.priority_type == 1)	return true;
			}
			if (this.priority_type == 1) {
				if (Globals.game_player.pos_nt(x, y))	return true;
			}
			return false;
		}

		/// <summary>
		/// Saves the facing only on the first lock, so repeated calls keep the original direction.
		/// </summary>
		public void lock_() {
			if (!locked) {
				this.prelock_direction = this.direction;
				locked = true;
			}
		}

		/// <summary>
		/// Restores through set_direction, so a prelock_direction of 0 or an active direction_fix
		/// leaves the facing unchanged.
		/// </summary>
		public void unlock() {
			if (locked) {
				locked = false;
				set_direction(prelock_direction);
			}
		}

		/// <summary>
		/// Tile coordinates wrap by map size; prelock_direction is cleared so a later unlock does
		/// not turn the character back.
		/// </summary>
		public virtual void moveto(int x, int y) {
			this.x = x % Globals.game_map.width;
			this.y = y % Globals.game_map.height;
			this.real_x = x * 256;
			this.real_y = y * 256;
			prelock_direction = 0;
			straighten();
			update_bush_depth();
		}

		/// <summary>
		/// Takes real units; the tile is real / 256, so 600 gives tile 2 with real 600, and
		/// update_move then slides the sprite back toward 512.
		/// </summary>
		public virtual void moveto_real(int x, int y) {
			this.x = x / 256 % Globals.game_map.width;
			this.y = y / 256 % Globals.game_map.height;
			this.real_x = x;
			this.real_y = y;
			straighten();
			update_bush_depth();
		}

		/// <summary>
		/// Direction 0 is ignored and direction_fix blocks every turn; an accepted turn resets
		/// stop_count.
		/// </summary>
		public void set_direction(int direction) {
			if (!direction_fix && direction != 0) {
				this.direction = direction;
				this.stop_count = 0;
			}
		}

		/// <summary>
		/// True for tile graphics or a character name starting with '!'; such characters skip the
		/// 4-pixel lift in screen_y and never get bush depth.
		/// </summary>
		public bool object_ {
			get{
				if (this.character_name == null)return false;
				if (this.character_name.Length == 0)return false;
				return (this.tile_id > 0 || this.character_name[0] == '!');
			}
		}

		/// <summary>
		/// Divides real units by 8, so one tile is 32 pixels: in shooter mode real_x 256 gives (256
		/// + 8007) / 8 - 1000 = 32. Outside it, the map's adjust_x is applied first and 16 is
		/// added.
		/// </summary>
		public int screen_x {
			get {
				if (Globals.game_temp.in_shooter) {
					return ((real_x + 8007) / 8 - 1000);
				} else {
					return ((Globals.game_map.adjust_x(real_x) + 8007) / 8 - 1000 + 16);
				}
			}
		}

		public int screen_y {
			get {
				if (Globals.game_temp.in_shooter) {
					return ((real_y + 8007) / 8 - 1000);
				} else {
					// Outside shooter mode the adjusted y gets +32, and non-object characters are
					// raised by 4 pixels.
					int y = (((Globals.game_map.adjust_y(real_y) + 8007) / 8 - 1000) + 32);
					if (!object_) {
						y = y - 4;
					};
					// Jump height follows a parabola: ofs = (peak^2 - d^2) / 2, with d frames from
					// the peak. For peak 8, ofs is 32 at jump_count 8 and 0 at 16 and 0; when not
					// jumping, jump_count 0 gives d = peak and ofs 0.
					int frames_from_peak, ofs;
					if (this.jump_count >= jump_peak) {
						frames_from_peak = this.jump_count - jump_peak;
					}else{
						frames_from_peak = jump_peak - this.jump_count;
					}
					ofs = (this.jump_peak * jump_peak - frames_from_peak * frames_from_peak) / 2;
					return (y - ofs);
				}
			}
		}

		/// <summary>
		/// priority_type 2 draws at 200 and 0 at 60; other tile graphics get 160 when bit 0x0010 of
		/// their passage entry is set and 40 otherwise, and sprite characters get 100.
		/// </summary>
		public virtual int screen_z {
			get {
				int z = 0;
				if (priority_type == 2)  {
					z = 200;
				} else if (priority_type == 0) { 
					z = 60;
				} else if (tile_id > 0) {
					int passage = Globals.game_map.passages.data[tile_id];
					if ((passage & 0x0010) == 0x0010) {
						z = 160;
					} else {
						z = 40;
					}
				} else {
					z = 100;
				}
				return z;
			}
		}

		/// <summary>
		/// The physical step runs before the decision, so a step issued this frame starts sliding
		/// next frame. A wait counts down instead of deciding, and locked blocks only self
		/// movement, not forced routes.
		/// </summary>
		public virtual void update() {
			if (jumping) {
				update_jump();
			} else if (moving) {
				update_move();
			} else {
				update_stop();
			}
			if (wait_count > 0) {
				wait_count -= 1;
			} else if (move_route_forcing) {
				move_type_custom();
			} else if (!locked) {
				update_self_movement();
			}
			update_animation();
			return;
		}

		/// <summary>
		/// After the decrement, real moves 1/(jump_count + 1) of the remaining distance, so it
		/// lands exactly on the tile when jump_count reaches 0.
		/// </summary>
		public void update_jump() {
			jump_count -= 1;
			int c = (jump_count + 1);
			real_x = (real_x * jump_count + x * 256) / c;
			real_y = (real_y * jump_count + y * 256) / c;
			update_bush_depth();
		}

		/// <summary>
		/// Speed is 2^move_speed real units per frame, doubled when dashing: speed 4 moves 16
		/// units, so a 256-unit tile takes 16 frames, or 8 dashing. Each axis clamps at the target
		/// so it never overshoots.
		/// </summary>
		public virtual void update_move() {
			int distance = (int)Math.Pow(2, move_speed);
			if (dash) {
				distance *= 2;
			}
			if (x * 256 < real_x) {
				real_x = Math.Max(real_x - distance, x * 256);
			}
			if (x * 256 > real_x) {
				real_x = Math.Min(real_x + distance, x * 256);
			}
			if (y * 256 < real_y) {
				real_y = Math.Max(real_y - distance, y * 256);
			}
			if (y * 256 > real_y) {
				real_y = Math.Min(real_y + distance, y * 256);
			}
			// Bush depth is refreshed only on arrival; while sliding it keeps its previous value.
			if (!moving) {
				update_bush_depth();
			}
			if (walk_anime) {
				anime_count += 1.5f;
			} else if (step_anime) {
				anime_count += 1;
			}
			return;
		}

		/// <summary>
		/// Standing still, step animation keeps cycling, and a pose not yet back at
		/// original_pattern still counts up so update_animation can reset it. stop_count does not
		/// grow while locked.
		/// </summary>
		public void update_stop() {
			if (step_anime) {
				anime_count += 1;
			} else if (pattern != original_pattern) {
				anime_count += 1.5f;
			}
			if (!locked) {
				stop_count += 1;
			}
			return;
		}

		/// <summary>
		/// With move_frequency f, self movement waits until stop_count exceeds 30 * (5 - f): 60
		/// frames at f = 3, while the default f = 6 gives -30, so every frame qualifies. move_type
		/// 0 or any other value does nothing.
		/// </summary>
		public void update_self_movement() {
			if (stop_count > 30 * (5 - move_frequency)) {
				switch (move_type) {
					case 1:
						move_type_random();
						break;
					case 2:
						move_type_toward_player();
						break;
					case 3:
						move_type_custom();
						break;
				}
			}
			return;
		}

		/// <summary>
		/// The threshold is 18 - 2 * speed, with dash adding 1 to speed: walking at speed 4 gives
		/// 10, passed after 7 frames at 1.5 each. When stopped without step animation the pattern
		/// snaps to original_pattern; otherwise it cycles 0 to 3.
		/// </summary>
		public virtual void update_animation() {
			int speed = this.move_speed + (dash ? 1 : 0);
			if (anime_count > (18 - speed * 2)) {
				if (!step_anime && stop_count > 0) {
					pattern = original_pattern;
				}else{
					pattern = (pattern + 1) % 4;
				}
				anime_count = 0;
			}
		}

		/// <summary>
		/// Only non-object, priority 1 characters not mid-jump can sink. On a bush tile depth
		/// becomes 8 once movement stops; off a bush it drops to 0 at once, so stepping off clears
		/// it at the start of the step and stepping on sets it on arrival.
		/// </summary>
		public virtual void update_bush_depth() {
			if (!object_ && this.priority_type == 1 && jump_count <= 0) {
				bool in_bush;
				in_bush = (Globals.game_map.bush(x, y));
				if(in_bush && !moving){
					bush_depth = 8;
				}else if(!in_bush){
					bush_depth = 0;
				}
			}else{
				bush_depth = 0;
			}
		}

		/// <summary>
		/// Rolls 0 to 5: 0 or 1 takes a random step, 2 or 4 steps forward, 5 resets stop_count to
		/// wait again, and 3 does nothing.
		/// </summary>
		public void move_type_random() {
			switch (rand.Next(6)) {
				case (0):
				case (1):
					move_random();
					break;
				case (2):
				case (4):
					move_forward();
					break;
				case (5):
					this.stop_count = 0;
					break;
			}
		}

		/// <summary>
		/// Beyond a Manhattan distance of 20 tiles it only wanders; closer, 4 of 6 rolls approach
		/// the player, one wanders and one steps forward.
		/// </summary>
		public virtual void move_type_toward_player() {
			int sx = this.x - Globals.game_player.x; sx = (sx < 0) ? -sx : sx;
			int sy = this.y - Globals.game_player.y; sy = (sy < 0) ? -sy : sy;
			if (sx + sy >= 20) {
				move_random();
				return;
			}
			switch (rand.Next(6)) {
				case (0):
				case (1):
				case (2):
				case (3):
					move_toward_player();
					break;
				case (4):
					move_random();
					break;
				case (5):
					move_forward();
					break;
			}
		}

		/// <summary>
		/// Runs one route command per call, and only while stopping, so each step finishes sliding
		/// before the next begins. The index is read without a bounds check, so a route list must
		/// reach an End command before it runs out.
		/// </summary>
		public void move_type_custom() {
			if (this.stopping) {
				RPG.MoveCommand command = this.move_route.list[move_route_index];
				move_failed = false;
				switch ((MoveCommandCode)command.code) {
					// End does not advance the index: a repeating route restarts at 0, a forced
					// route restores the saved route and index, and an ordinary route stays on
					// End, so later calls return here at once.
					case (MoveCommandCode.End):
						if (this.move_route.repeat) {
							this.move_route_index = 0;
						} else if (this.move_route_forcing) {
							this.move_route_forcing = false;
							this.move_route = original_move_route;
							this.move_route_index = original_move_route_index;
							this.original_move_route = null;
						}
						return;
					case (MoveCommandCode.MoveDown): move_down(); break;
					case (MoveCommandCode.MoveLeft): move_left(); break;
					case (MoveCommandCode.MoveRight): move_right(); break;
					case (MoveCommandCode.MoveUp): move_up(); break;
					case (MoveCommandCode.MoveLowerLeft): move_lower_left(); break;
					case (MoveCommandCode.MoveLowerRight): move_lower_right(); break;
					case (MoveCommandCode.MoveUpperLeft): move_upper_left(); break;
					case (MoveCommandCode.MoveUpperRight): move_upper_right(); break;
					case (MoveCommandCode.MoveRandom): move_random(); break;
					case (MoveCommandCode.MoveTowardPlayer): move_toward_player(); break;
					case (MoveCommandCode.MoveAwayFromPlayer): move_away_from_player(); break;
					case (MoveCommandCode.MoveForward): move_forward(); break;
					case (MoveCommandCode.MoveBackward): move_backward(); break;
					case (MoveCommandCode.Jump): this.jump((int)command.parameters[0], (int)command.parameters[1]); break;
					case (MoveCommandCode.Wait):
						// The current frame counts as the first of the wait, hence the minus one;
						// update decrements wait_count before any further command.
						this.wait_count = (int)command.parameters[0] - 1;
						break;
					case (MoveCommandCode.TurnDown): turn_down(); break;
					case (MoveCommandCode.TurnLeft): turn_left(); break;
					case (MoveCommandCode.TurnRight): turn_right(); break;
					case (MoveCommandCode.TurnUp): turn_up(); break;
					case (MoveCommandCode.TurnRight90): turn_right_90(); break;
					case (MoveCommandCode.TurnLeft90): turn_left_90(); break;
					case (MoveCommandCode.Turn180): turn_180(); break;
					case (MoveCommandCode.TurnRight90orLeft90): turn_right_or_left_90(); break;
					case (MoveCommandCode.TurnRandom): turn_random(); break;
					case (MoveCommandCode.TurnTowardPlayer): turn_toward_player(); break;
					case (MoveCommandCode.TurnAwayPlayer): turn_away_from_player(); break;
					case (MoveCommandCode.SwitchOn):
						Globals.game_switches[(int)command.parameters[0]] = true;
						Globals.game_map.need_refresh = true;
						break;
					case (MoveCommandCode.SwitchOff):
						Globals.game_switches[(int)command.parameters[0]] = false;
						Globals.game_map.need_refresh = true;
						break;
					case (MoveCommandCode.ChangeSpeed): move_speed = (int)command.parameters[0]; break;
					case (MoveCommandCode.ChangeFreq): move_frequency = (int)command.parameters[0]; break;
					case (MoveCommandCode.WalkAnimeOn): walk_anime = true; break;
					case (MoveCommandCode.WalkAnimeOff): walk_anime = false; break;
					case (MoveCommandCode.StepAnimeOn): step_anime = true; break;
					case (MoveCommandCode.StepAnimeOff): step_anime = false; break;
					case (MoveCommandCode.DirFixOn): direction_fix = true; break;
					case (MoveCommandCode.DirFixOff): direction_fix = false; break;
					case (MoveCommandCode.ThroughOn): through = true; break;
					case (MoveCommandCode.ThroughOff): through = false; break;
					case (MoveCommandCode.TransparentOn): transparent = true; break;
					case (MoveCommandCode.TransparentOff): transparent = false; break;
					case (MoveCommandCode.ChangeGraphic):
						set_graphic((string)command.parameters[0], (int)command.parameters[1]);
						break;
					case (MoveCommandCode.ChangeOpacity): this.opacity = (byte)(int)command.parameters[0]; break;
					case (MoveCommandCode.ChangeBlendMode): this.blend_type = (int)command.parameters[0]; break;
					case (MoveCommandCode.PlaySoundEffect): ((RPG.SE)command.parameters[0]).play(); break;
					case (MoveCommandCode.Script): eval((string)command.parameters[0]); break;
					default: break;
				}
				// Cancel if can't continue move if command is unskippable
				if (!move_route.skippable && move_failed) return;
				// Reached when the command succeeded or the route is skippable; move_failed was
				// cleared above, so only a failed move stops here, and an unskippable one is
				// retried on the next stopped frame.
				this.move_route_index += 1;
			}
		}

		/// <summary>
		/// Called after each successful one-tile step, so self-movement timing restarts and bush
		/// depth reflects the new tile.
		/// </summary>
		public void increase_steps() {
			stop_count = 0;
			update_bush_depth();
		}

		/// <summary>
		/// Positive when the player is to the left. On horizontally looping maps a gap over half
		/// the width is taken the other way round: width 20, x 18, player 1 turns 17 into -3.
		/// </summary>
		public int distance_x_from_player  { get {
			int sx = (x - Globals.game_player.x);
			if (Globals.game_map.loop_horizontal && Math.Abs(sx) > Globals.game_map.width / 2) {
				sx -= Globals.game_map.width;
			}
			return sx;
		} }

		public int distance_y_from_player { get {
			int sy = (y - Globals.game_player.y);
			if (Globals.game_map.loop_vertical && Math.Abs(sy) > Globals.game_map.height / 2) {
				sy -= Globals.game_map.height;
			}
			return sy;
		} }

		public virtual void move_down() {
			move_down(true);
		}

		/// <summary>
		/// On success the tile changes at once and real_y is put back on the old tile, so
		/// update_move slides the sprite. When blocked, turn_ok decides whether to face the
		/// obstacle; the touch trigger fires either way and move_failed is set.
		/// </summary>
		public virtual void move_down(bool turn_ok) {
			if (passable(x, y + 1)) {
				turn_down();
				y += 1;
				real_y = (y - 1) * 256;
				increase_steps();
				move_failed = false;
			} else {
				if (turn_ok) {
					this.turn_down();
				}
				this.check_event_trigger_touch(x, y + 1);
				this.move_failed = true;
			}
		}

		public virtual void move_left() {
			move_left(true);
		}
		
		/// <summary>
		/// Same steps as move_down along the x axis, with real_x reset to the tile being left.
		/// </summary>
		public virtual void move_left(bool turn_ok) {
			if (passable(x - 1, y)) {
				turn_left();
				x -= 1;
				real_x = (x + 1) * 256;
				increase_steps();
				move_failed = false;
			} else {
				if (turn_ok) {
					turn_left();
				}
				check_event_trigger_touch(x - 1, y);
				move_failed = true;
			}
		}

		public virtual void move_right() {
			move_right(true);
		}
		
		public virtual void move_right(bool turn_ok) {
			if (passable(x + 1, y)) {
				turn_right();
				x += 1;
				real_x = (x - 1) * 256;
				increase_steps();
				move_failed = false;
			} else {
				if (turn_ok) {
					turn_right();
				}
				check_event_trigger_touch(x + 1, y);
				move_failed = true;
			}
		}

		public virtual void move_up() {
			move_up(true);
		}
		
		public virtual void move_up(bool turn_ok) {
			if (passable(x, y - 1)) {
				turn_up();
				y -= 1;
				real_y = (y + 1) * 256;
				increase_steps();
				move_failed = false;
			} else {
				if (turn_ok) {
					turn_up();
				}
				check_event_trigger_touch(x, y - 1);
				move_failed = true;
			}
		}

		/// <summary>
		/// Diagonal steps face the horizontal part of the move: facing Right becomes Left, facing
		/// Up becomes Down, and Left or Down stays. The step needs the diagonal tile plus either
		/// the tile below or the tile beside. Real coordinates stay put so update_move slides on
		/// both axes; a blocked diagonal fires no touch trigger.
		/// </summary>
		public virtual void move_lower_left() {
			if (!direction_fix) {
				this.direction = (direction == Game_Direction.Right ? Game_Direction.Left :
				                 (direction == Game_Direction.Up    ? Game_Direction.Down : direction));
			}
			if ((passable(x, y + 1) && passable(x - 1, y + 1)) ||
			    (passable(x - 1, y) && passable(x - 1, y + 1))) {
				x -= 1;
				y += 1;
				increase_steps();
				move_failed = false;
			} else {
				move_failed = true;
			}
		}

		public virtual void move_lower_right() {
			if (!direction_fix) {
				this.direction = (direction == Game_Direction.Left   ? Game_Direction.Right: 
				                 (direction == Game_Direction.Up     ? Game_Direction.Down : direction));
			}
			if ((passable(x, y + 1) && passable(x + 1, y + 1)) ||
				(passable(x + 1, y) && passable(x + 1, y + 1))) {
				x += 1;
				y += 1;
				increase_steps();
				move_failed = false;
			} else {
				move_failed = true;
			}
		}

		public virtual void move_upper_left() {
			if (!direction_fix) {
				this.direction = (direction == Game_Direction.Right ? Game_Direction.Left :
				                 (direction == Game_Direction.Down  ? Game_Direction.Up : direction));
			}
			if ((passable(x, y - 1) && passable(x - 1, y - 1)) ||
				(passable(x - 1, y) && passable(x - 1, y - 1))) {
				x -= 1;
				y -= 1;
				increase_steps();
				move_failed = false;
			} else {
				move_failed = true;
			}
		}

		public virtual void move_upper_right() {
			if (!direction_fix) {
				this.direction = (direction == Game_Direction.Left ? Game_Direction.Right :
				                 (direction == Game_Direction.Down ? Game_Direction.Up : direction));
			}
			if ((passable(x, y - 1) && passable(x + 1, y - 1)) ||
				(passable(x + 1, y) && passable(x + 1, y - 1))) {
				x += 1;
				y -= 1;
				increase_steps();
				move_failed = false;
			} else {
				move_failed = true;
			}
		}

		/// <summary>
		/// Random steps pass turn_ok false, so a blocked roll leaves the facing unchanged.
		/// </summary>
		public void move_random() {
			switch (rand.Next(4)) {
				case (0):
					move_down(false);
					break;
				case (1):
					move_left(false);
					break;
				case (2):
					move_right(false);
					break;
				case (3):
					move_up(false);
					break;
			}
		}

		/// <summary>
		/// Tries the axis with the larger gap first and falls back to the other if that step fails;
		/// a tie goes vertical first, and equal positions do nothing. For example, sx 3 and sy -1
		/// try left, then down if blocked.
		/// </summary>
		public void move_toward_player() {
			int sx = this.distance_x_from_player;
			int sy = this.distance_y_from_player;
			if (sx == 0 && sy == 0) return;
			if (sx.abs() > sy.abs()) {
				if (sx > 0) move_left(); else move_right();
				if (move_failed && sy != 0) {
					if (sy > 0) move_up(); else move_down();
				}
			} else {
				if (sy > 0) move_up(); else move_down();
				if (move_failed && sx != 0) {
					if (sx > 0) move_left(); else move_right();
				}
			}
		}

		/// <summary>
		/// Same choice of axis as move_toward_player, with each direction reversed.
		/// </summary>
		public void move_away_from_player() {
			int sx = distance_x_from_player;
			int sy = distance_y_from_player;
			if (sx == 0 && sy == 0) return;
			if (sx.abs() > sy.abs()) {
				if (sx > 0) move_right(); else move_left();
				if (move_failed && sy != 0) {
					if (sy > 0) move_down(); else move_up();
				}
			}else{
				if (sy > 0) move_down(); else move_up();
				if (move_failed && sx != 0) {
					if (sx > 0) move_right(); else move_left();
				}
			}
		}

		/// <summary>
		/// Only the four straight directions step; any other direction value does nothing.
		/// </summary>
		public void move_forward() {
			switch (direction) {
				case (Game_Direction.Down):
					move_down(false);
					break;
				case (Game_Direction.Left):
					move_left(false);
					break;
				case (Game_Direction.Right):
					move_right(false);
					break;
				case (Game_Direction.Up):
					move_up(false);
					break;
			}
		}

		/// <summary>
		/// direction_fix is forced on during the step so the character backs away without turning,
		/// then its old value is put back.
		/// </summary>
		public void move_backward() {
			bool last_direction_fix = this.direction_fix;
			direction_fix = true;
			switch (direction) {
				case (Game_Direction.Down): move_up(false); break;
				case (Game_Direction.Left): move_right(false); break;
				case (Game_Direction.Right): move_left(false); break;
				case (Game_Direction.Up): move_down(false); break;
			}
			direction_fix = last_direction_fix;
		}

		/// <summary>
		/// Faces the dominant axis of the jump; equal parts keep the facing. The tile changes at
		/// once and the arc lasts jump_peak * 2 frames, with jump_peak = 10 + rounded distance -
		/// move_speed: jump(2, 0) at speed 4 gives peak 8 and 16 frames.
		/// </summary>
		public void jump(int x_plus, int y_plus) {
			if (x_plus.abs() > y_plus.abs()) {
				if (x_plus < 0) {
					turn_left();
				}else{
					turn_right();
				}
			} else  if (x_plus.abs() < y_plus.abs()) {
				if (y_plus < 0) {
					this.turn_up();
				}else{
					this.turn_down();
				}
			}
			this.x += x_plus;
			this.y += y_plus;
			int distance = Math.Sqrt(x_plus * x_plus + y_plus * y_plus).round();
			jump_peak = 10 + distance - move_speed;
			jump_count = jump_peak * 2;
			stop_count = 0;
			straighten();
		}

		public void turn_down() {
			set_direction(Game_Direction.Down);
		}
		   
		public void turn_left() {
			set_direction(Game_Direction.Left);
		}
		   
		public void turn_right() {
			set_direction(Game_Direction.Right);
		}
		   
		public void turn_up() {
			set_direction(Game_Direction.Up);
		}

		public void turn_right_90() {
			switch (direction) {
				case Game_Direction.Down:
					turn_left();
					break;
				case Game_Direction.Left:
					turn_up();
					break;
				case Game_Direction.Right:
					turn_down();
					break;
				case Game_Direction.Up:
					turn_right();
					break;
			}
		}

		public void turn_left_90() {
			switch (direction) {
				case Game_Direction.Down:
					turn_right();
					break;
				case Game_Direction.Left:
					turn_down();
					break;
				case Game_Direction.Right:
					turn_up();
					break;
				case Game_Direction.Up:
					turn_left();
					break;
			}
		}

		public void turn_180() {
			switch (direction) {
				case Game_Direction.Down:
					turn_up();
					break;
				case Game_Direction.Left:
					turn_right();
					break;
				case Game_Direction.Right:
					turn_left();
					break;
				case Game_Direction.Up:
					turn_down();
					break;
			}
		}

		public void turn_right_or_left_90() {
			switch (rand.Next(2)) {
				case 0:
					turn_right_90();
					break;
				case 1:
					turn_left_90();
					break;
			}
		}

		public void turn_random() {
			switch (rand.Next(4)) {
				case 0:
					turn_up();
					break;
				case 1:
					turn_right();
					break;
				case 2:
					turn_left();
					break;
				case 3:
					turn_down();
					break;
			}
		}

		/// <summary>
		/// When both gaps are equal, including standing on the player's tile, the facing is left
		/// unchanged.
		/// </summary>
		public void turn_toward_player() {
			int sx = distance_x_from_player;
			int sy = distance_y_from_player;
			if (sx.abs() > sy.abs()) {
				if(sx > 0){
					turn_left();
				}else{
					turn_right();
				}
			} else  if (sx.abs() < sy.abs()) {
				if (sy > 0) {
					turn_up();
				}else{
					turn_down();
				}
			}
		}

		/// <summary>
		/// Mirrors turn_toward_player; equal gaps again leave the facing alone.
		/// </summary>
		public void turn_away_from_player() {
			int sx = distance_x_from_player;
			int sy = distance_y_from_player;
			if (sx.abs() > sy.abs()) {
				if (sx > 0) {
					turn_right();
				}else{
					turn_left();
				}
			} else  if (sx.abs() < sy.abs()) {
				if (sy > 0) {
					turn_down();
				}else{
					turn_up();
				}
			}
		}

		/// <summary>
		/// Clearing tile_id switches the character from a tile graphic to the named sprite, which
		/// also changes object_ and screen_z.
		/// </summary>
		public void set_graphic(string character_name, int character_index) {
			this.tile_id = 0;
			this.character_name = character_name;
			this.character_index = character_index;
		}
		   
		public void change_speed(int speed) {
			move_speed = speed;
		}

		public void save_direction() {
			saved_direction = direction;
		}
		   
		/// <summary>
		/// Assigns directly rather than through set_direction, so it bypasses direction_fix and
		/// leaves stop_count alone.
		/// </summary>
		public void restore_direction() {
			if (saved_direction != -1) {
				direction = saved_direction;
			}
		}

		/// <summary>
		/// The flag makes passable test map visibility, and collide_with_characters_visibility
		/// skips characters that have it set.
		/// </summary>
		public void use_visibility_as_passability() {
			this._use_visibility_as_passability = true;
		}

		/// <summary>
		/// Empty hook, called with the blocked tile whenever a straight step fails.
		/// </summary>
		public virtual void check_event_trigger_touch(int x, int y) {
		}

		/// <summary>
		/// Script route commands run through the map interpreter, and its result is returned as is.
		/// </summary>
		public object eval(string script) {
			return Globals.game_map.interpreter.eval(script);
		}
	}
}
