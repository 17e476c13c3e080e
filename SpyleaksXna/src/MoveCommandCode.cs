/*
 * Gives the move route command codes names by position: each member's value is its code, counting
 * from End as 0.
 */
namespace Spyleaks_Xna
{
    /// <summary>
    /// Codes of the move route commands (RPG.MoveCommand.code).
    /// </summary>
    enum MoveCommandCode
    {
        /// <summary>
        /// End is 0, the code that route() appends to close every move route it builds.
        /// </summary>
        End, MoveDown, MoveLeft, MoveRight, MoveUp,
        MoveLowerLeft, MoveLowerRight, MoveUpperLeft, MoveUpperRight,
        /// <summary>
        /// MoveForward comes out as 12, the code a bullet's repeating route is made of.
        /// </summary>
        MoveRandom, MoveTowardPlayer, MoveAwayFromPlayer, MoveForward, MoveBackward,
        Jump, Wait,
        TurnDown, TurnLeft, TurnRight, TurnUp,
        TurnRight90, TurnLeft90, Turn180, TurnRight90orLeft90,
        TurnRandom, TurnTowardPlayer, TurnAwayPlayer,
        SwitchOn, SwitchOff, ChangeSpeed, ChangeFreq,
        WalkAnimeOn, WalkAnimeOff, StepAnimeOn, StepAnimeOff,
        DirFixOn, DirFixOff, ThroughOn, ThroughOff, TransparentOn, TransparentOff,
        ChangeGraphic, ChangeOpacity, ChangeBlendMode, PlaySoundEffect, Script
    }
}
