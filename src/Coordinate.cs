/// <summary>
/// Mutable pair of integers that Neuron uses to name link targets.
/// </summary>
public class Coordinate
{
    public int x;
    public int y;
}
