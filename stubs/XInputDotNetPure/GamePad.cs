// Stand-in for the XInputDotNetPure gamepad library, not the real one: the rumble of a gamepad is
// printed as a line.
namespace XInputDotNetPure
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    public static class GamePad
    {
        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            System.Console.WriteLine("Rumble: gamepad " + playerIndex + " left " + leftMotor + " right " + rightMotor);
        }
    }
}
