/*
 * Checks that Run on a two-input sigmoid neuron sums each input times its weight, subtracts the
 * threshold and applies 1/(1+e^(-2·sum)), and that dActive gives the derivative from the output.
 */
using System;
using Xunit;

public class NeuronTests
{
    private static readonly Coordinate[] Links = { new Coordinate { x = 0, y = 0 }, new Coordinate { x = 0, y = 1 } };

    [Fact]
    public void RunSumsWeightedInputsLessThreshold()
    {
        Neuron neuron = new Neuron(Links, Neuron.SIGM, 2);

        neuron.SetWeight(0, 0, 0.5);
        neuron.SetWeight(0, 1, -1.5);
        neuron.setThreshold(0.25);
        neuron.setInput(0.8, 0, 0);
        neuron.setInput(0.4, 0, 1);
        neuron.Run();

        // 0.4 − 0.6 − 0.25 = −0.45.
        double sum = 0.5 * 0.8 - 1.5 * 0.4 - 0.25;
        double y = 1 / (1 + Math.Exp(-2 * sum));
        Assert.Equal(sum, neuron.getSum(), 12);
        Assert.Equal(y, neuron.getOutput(), 12);
        Assert.Equal(2 * y * (1 - y), neuron.dActive(y), 12);
        // 0.75 equals 1 − y² at y = 0.5.
        Assert.Equal(0.75, new Neuron(Links, Neuron.TH, 1).dActive(0.5), 12);
    }
}
