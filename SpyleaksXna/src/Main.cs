/*
 * Starts at Scene_Logos and calls main on Globals.scene until it becomes null.
 */
using RGSS_XNA;


namespace Spyleaks_Xna
{
	class Main
	{
    		public static void Run()
		{
			Graphics.freeze();
			Globals.scene = new Scene_Logos();
			while(Globals.scene != null)
			{
				Globals.scene.main();
			}
			Graphics.transition(30);
		}
	}
}
