/// <summary>
/// Holds one neuron with the layer and position Perceptron keys it by.
/// </summary>
public class Elem
{
	public uint x;
	public uint y;
	public Neuron kernel;
}
