/*
 * Keeps the screen-wide effect state for one map: brightness fades, a tone tint, a flash, a
 * horizontal shake, weather intensity and a list of pictures. Each start_ method and weather only
 * store a target and a duration in frames. update, called once per frame, runs every update_ step.
 * Each step moves the current value a 1/d share of the way toward its target and decrements d, so
 * the value lands exactly on the target when d reaches zero. Other code reads the public fields to
 * draw, and clear resets everything and rebuilds the picture list.
 */
using GenericsPlus;
using RGSS_XNA;

namespace Spyleaks_Xna
{
  public class Game_Screen
  {
    /// <summary>
    /// 0 is fully dark and 255 is full brightness; clear starts it at 0, so a fade in is needed
    /// before the screen lightens.
    /// </summary>
    public byte brightness;       // Brightness
    public Tone tone;             // Tone
    public Color flash_color;     // Flash Color
    /// <summary>
    /// Current horizontal offset, moved by update_shake to roughly twice shake_power either side of
    /// 0 and eased back to 0 when the shake ends.
    /// </summary>
    public float shake;                // Shake position X
    public RList<Game_Picture> pictures;// Picture (array)
    public int weather_type;      // Weather type
    public double weather_max;    // Counter fog max value
    private int weather_type_target;// Weather type target value
    private double weather_max_target;// Counter fog number of additions max val
    private int weather_duration; // The moving special effects
    private int fadeout_duration; // Fade out time
    private int fadein_duration;  // Fade in time
    private Tone tone_target;     // Tone target value
    private int tone_duration;    // Tone change time
    private int flash_duration;   // Flash time
    private int shake_power;      // Shake Strength
    private int shake_speed;      // Quaking speed
    private int shake_duration;   // Quaking time
    /// <summary>
    /// Either +1 or -1; it is multiplied into each shake step and flipped when shake passes twice
    /// the power.
    /// </summary>
    private int shake_direction = 1;// Oscillation direction
    //--------------------------------------------------------------------------
    // * Initialization
    //--------------------------------------------------------------------------
    public Game_Screen()
    {
      clear();
    }
    //--------------------------------------------------------------------------
    // * Clear
    //--------------------------------------------------------------------------
    public void clear()
    {
      brightness = 0;
      fadeout_duration = 0;
      fadein_duration = 0;
      tone = new Tone(0, 0, 0, 0);
      tone_target = new Tone(0, 0, 0, 0);
      tone_duration = 0;
      flash_color = new Color(0, 0, 0, 0);
      flash_duration = 0;
      shake_power = 0;
      shake_speed = 0;
      shake_duration = 0;
            shake_direction = 1;
            shake = 0;
            pictures = new RList<Game_Picture>();
      // Creates 21 pictures built with 0 to 20, so the entry at index n was constructed with n.
      for (int i = 0; i <= 20; i++)
      {
                pictures.push(new Game_Picture(i));
      }
            
      weather_type = 0;
      weather_max = 0;
      weather_type_target = 0;
      weather_max_target = 0;
      weather_duration = 0;
    }
    //--------------------------------------------------------------------------
    // * Fadeout Start
    //     duration : Time
    //--------------------------------------------------------------------------
    public void start_fadeout(int duration)
    {
      // Starting a fade out cancels any fade in, so update_fadeout and update_fadein never both
      // move brightness in one frame.
      fadeout_duration = duration;
      fadein_duration = 0;
    }
    //--------------------------------------------------------------------------
    // * Fade In Start
    //     duration : Time
    //--------------------------------------------------------------------------
    public void start_fadein(int duration)
    {
      // Cancels a running fade out for the same reason as start_fadeout.
      fadein_duration = duration;
      fadeout_duration = 0;
    }
    //--------------------------------------------------------------------------
    // * Screen tone change start
    //     tone:    color
    //     duration: time
    //--------------------------------------------------------------------------
    public void start_tone_change(Tone tone, int duration)
    {
      tone_target = tone;
      tone_duration = duration;
      // A duration of 0 applies the tone at once, since update_tone only runs while tone_duration
      // is at least 1.
      if (tone_duration == 0)
        this.tone = tone_target;
    }
    //--------------------------------------------------------------------------
    // * Screen Flash Start
    //     color:    color
    //     duration: time
    //--------------------------------------------------------------------------
    public void start_flash(Color color, int duration)
    {
      // Only the alpha of this colour is later faded to 0 by update_flash over duration frames.
      flash_color = color;
      flash_duration = duration;
    }
    //--------------------------------------------------------------------------
    // * Screen Shake Start
    //     power    : swing strength
    //     speed    : swing speed
    //     duration: time
    //--------------------------------------------------------------------------
    public void start_shake(int power, int speed, int duration)
    {
      shake_power = power;
      shake_speed = speed;
      shake_duration = duration;
    }
    //--------------------------------------------------------------------------
    // * Weather Change Start
    //     type    : Type
    //     power    : strength
    //     duration: time
    //--------------------------------------------------------------------------
    public void weather(int type, int power, int duration)
    {
      weather_type_target = type;
      // A nonzero type shows at once while its intensity ramps up; a 0 type keeps the old type
      // showing until update_weather finishes the duration, so the old weather eases out instead
      // of vanishing.
      if (weather_type_target != 0)
        weather_type = weather_type_target;
      if (weather_type_target == 0)
        weather_max_target = 0;
      else
        weather_max_target = (double)(power + 1) * 4;
      weather_duration = duration;
      // With no duration the change is immediate; otherwise update_weather eases the max toward
      // its target.
      if (weather_duration == 0)
      {
        weather_type = weather_type_target;
        weather_max = weather_max_target;
      }
    }
    //--------------------------------------------------------------------------
    // * Frame Update
    //--------------------------------------------------------------------------
    public void update()
    {
      update_fadeout();
      update_fadein();
      update_tone();
      update_flash();
      update_shake();
      update_weather();
      update_pictures();
    }
    //--------------------------------------------------------------------------
    // * Update Fadeout
    //--------------------------------------------------------------------------
    public void update_fadeout()
    {
      // Each frame scales brightness by (d - 1) / d: from 255 with d = 3 it goes 170, 85, then 0,
      // reaching 0 exactly on the last frame.
      if (fadeout_duration >= 1)
      {
        double d = fadeout_duration;
        brightness = (byte)(brightness * (d - 1) / d);
        fadeout_duration -= 1;
      }
    }
    //--------------------------------------------------------------------------
    // * Update Fade In
    //--------------------------------------------------------------------------
    public void update_fadein()
    {
      if (fadein_duration >= 1)
      {
        double d = fadein_duration;
        // Moves brightness a 1/d share toward 255: from 0 with d = 3 it goes 85, 170, then 255.
        brightness = (byte)((brightness * (d - 1) + 255) / d);
        fadein_duration -= 1;
      }
    }
    //--------------------------------------------------------------------------
    // * Update Screen Tone
    //--------------------------------------------------------------------------
    public void update_tone()
    {
      if (tone_duration >= 1)
      {
        int d = tone_duration;
        // Same 1/d easing per channel, so each channel equals its target on the final frame
        // whatever its start value.
        tone.red = (tone.red * (d - 1) + tone_target.red) / d;
        tone.green = (tone.green * (d - 1) + tone_target.green) / d;
        tone.blue = (tone.blue * (d - 1) + tone_target.blue) / d;
        tone.gray = (tone.gray * (d - 1) + tone_target.gray) / d;
        // Decrease the number of times shades Changing
        tone_duration -= 1;
      }
    }
    //--------------------------------------------------------------------------
    // * Update Flash
    //--------------------------------------------------------------------------
    public void update_flash()
    {
      if (flash_duration >= 1)
      {
        double d = flash_duration;
        // The colour stays and only alpha fades: alpha 200 over 4 frames goes 150, 100, 50, then
        // 0.
        flash_color.alpha = (byte)(flash_color.alpha * (d - 1) / d);
        flash_duration -= 1;
      }
    }
        //--------------------------------------------------------------------------
        // * Update Shake
        //--------------------------------------------------------------------------
        public void update_shake() {

            // Keeps running after shake_duration reaches 0 while shake is off zero, so the offset
            // returns to rest instead of freezing.
            if (shake_duration >= 1 || shake != 0) {
                // Step per frame is power * speed / 10 in the current direction: power 5 and speed
                // 5 move 2.5 per frame.
                double delta = (shake_power * shake_speed * shake_direction) / (double)10;
                // On the last frame or later, a step that would carry shake across zero sets it to
                // 0 instead, which ends the shake once the duration is used up.
                if (shake_duration <= 1 && shake * (shake + delta) < 0) {
                    shake = 0;
                }
                else {
                    shake += (float)delta;
                }
                // Reverses once shake passes twice the power, so with power 5 it swings just past
                // 10 and -10.
                if (shake > shake_power * 2) {
                    shake_direction = -1;
                }
                if (shake < -shake_power * 2) {
                    shake_direction = 1;
                }
                if (shake_duration >= 1)
                    shake_duration--;
                    
            }
        }
        //--------------------------------------------------------------------------
        // * Update Weather
        //--------------------------------------------------------------------------
        public void update_weather()
        {
                if (weather_duration >= 1)
                {
                    int d = weather_duration;
                    // Same 1/d easing as the fades: weather_max from 0 toward 40 over 4 frames
                    // gives 10, 20, 30, then 40.
                    weather_max =
                    (weather_max * (d - 1) + weather_max_target) / d;
                    weather_duration -= 1;
                    // A target type of 0 only takes effect here, once the intensity has reached 0.
                    if (weather_duration == 0)
                        weather_type = weather_type_target;
                }
        }
        //--------------------------------------------------------------------------
        // * Update Pictures
        //--------------------------------------------------------------------------
        public void update_pictures()
        {
          // Covers all 21 entries, including index 0.
          foreach (Game_Picture p in pictures) p.update();
        }
  }
}
