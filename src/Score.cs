/// <summary>
/// One roll: its frame, its round within the frame (0, 1, or 2 for the third roll of a last
/// frame), the pins it knocked down and the bonus pins among them.
/// </summary>
public class Score
{
	public int frame;
	public int round;
	public int pinCount;
	public int bonusScore;
}
