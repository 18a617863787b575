/*
 * Checks Perceptron against results worked out by hand. Net221 fixes every weight and threshold of
 * a 2-2-1 net, and Expected recomputes its output for a chosen activation. The tests cover
 * running, activation and attribute settings, and adding and removing links and neurons. They also
 * cover copying a net through GetMPL and SetMPL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class PerceptronTests
{
    // A 2-2-1 network with every weight and threshold set, so its outputs can be worked out by hand.
    private static Perceptron Net221()
    {
        Perceptron net = new Perceptron(new[] { 2, 2, 1 });

        // Arguments are the target neuron's layer and position, the source neuron's layer and
        // position, then the weight; (1,0) receives 0.5 from input 0 and −0.25 from input 1.
        net.setWeight(1, 0, 0, 0, 0.5);
        net.setWeight(1, 0, 0, 1, -0.25);
        net.setWeight(1, 1, 0, 0, 1.0);
        net.setWeight(1, 1, 0, 1, 0.75);
        net.setWeight(2, 0, 1, 0, 1.5);
        net.setWeight(2, 0, 1, 1, -1.0);
        net.setThreshold(1, 0, 0.1);
        net.setThreshold(1, 1, -0.2);
        net.setThreshold(2, 0, 0.3);

        return net;
    }

    // The output of Net221 for inputs a and b, with f as every neuron's activation.
    private static double Expected(Func<double, double> f, double a, double b)
    {
        double h0 = f(0.5 * a - 0.25 * b - 0.1);
        double h1 = f(1.0 * a + 0.75 * b + 0.2);

        return f(1.5 * h0 - 1.0 * h1 - 0.3);
    }

    private static double Output(Perceptron net, double a, double b)
    {
        net.Run(new[] { a, b });

        return net.GetOutput().Single();
    }

    private static double? Weight(Perceptron net, uint x1, uint y1, int x2, int y2)
    {
        // Looks for the synapse on neuron (x1,y1) whose source is (x2,y2), giving null when there
        // is none.
        return net.getElem((int)x1, (int)y1).kernel.getSynapses().Find(s => s.x == x2 && s.y == y2)?.weight;
    }

    [Fact]
    public void RunComputesTheOutputOfEveryLayer()
    {
        Perceptron net = Net221();
        Func<double, double> sigm = x => 1 / (1 + Math.Exp(-net.SIGM_ALFA * x));

        Assert.Equal(Expected(sigm, 0.4, 0.8), Output(net, 0.4, 0.8), 12);
        // Changing either input alone changes the output, so both inputs reach it.
        Assert.NotEqual(Output(net, 0.4, 0.8), Output(net, 0.4, 0));
        Assert.NotEqual(Output(net, 0.4, 0.8), Output(net, 0, 0.8));
    }

    [Fact]
    public void ActivationAndAttributesConfigureNeurons()
    {
        Perceptron net = Net221();

        // With 1, every neuron uses tanh, as the next line's expected value shows.
        net.setActivationAll(1);
        Assert.Equal(Expected(x => Math.Tanh(net.SIGM_ALFA * x), 0.4, 0.8), Output(net, 0.4, 0.8), 12);

        Assert.True(net.SetAttr(2, 0, Neuron.ATTR_ATYPE, 2));
        Assert.Equal(2, net.GetAttr(2, 0, Neuron.ATTR_ATYPE));
        // Type 2 is accepted but 4 is not; the neuron type cannot be changed to 0 and stays
        // NOutput.
        Assert.False(net.SetAttr(2, 0, Neuron.ATTR_ATYPE, 4));
        Assert.False(net.SetAttr(2, 0, Neuron.ATTR_NTYPE, 0));
        Assert.Equal(Neuron.NOutput, net.GetAttr(2, 0, Neuron.ATTR_NTYPE));
        // Layer 3 does not exist, so setting fails and reading gives 0.
        Assert.False(net.SetAttr(3, 0, Neuron.ATTR_ALPHA, 1));
        Assert.Equal(0, net.GetAttr(3, 0, Neuron.ATTR_ALPHA));
    }

    [Fact]
    public void LinksAreAddedWeightedAndDeleted()
    {
        Perceptron net = Net221();

        // Adding a link that already exists keeps its weight of 0.5.
        net.AddLink(1, 0, 0, 0, 0.9);
        Assert.Equal(0.5, Weight(net, 1, 0, 0, 0));

        // A link may skip a layer, here from input (0,1) straight to (2,0).
        net.AddLink(2, 0, 0, 1, 0.9);
        Assert.Equal(0.9, Weight(net, 2, 0, 0, 1));

        // Setting the weight of an absent link does not create it, but the overload without a
        // weight adds it with a value between 0 and 1.
        net.setWeight(2, 0, 0, 0, 0.7);
        Assert.Null(Weight(net, 2, 0, 0, 0));
        net.setWeight(2, 0, 0, 0);
        Assert.InRange(Weight(net, 2, 0, 0, 0).Value, 0, 1);

        // GetLinks(0,1) lists the neurons fed by input (0,1).
        Assert.Equal(new[] { "1,0", "1,1", "2,0" }, net.GetLinks(0, 1).Select(c => c.x + "," + c.y).OrderBy(s => s));
        net.DelLink(2, 0, 0, 1);
        Assert.Null(Weight(net, 2, 0, 0, 1));
        Assert.Equal(new[] { "1,0", "1,1" }, net.GetLinks(0, 1).Select(c => c.x + "," + c.y).OrderBy(s => s));

        // Links may name sources where no neuron stands, and their weights are still stored.
        net.AddLink(2, 0, 1, 23, 0.1);
        net.AddLink(2, 0, 12, 3, 0.2);
        Assert.Equal(0.1, Weight(net, 2, 0, 1, 23));
        Assert.Equal(0.2, Weight(net, 2, 0, 12, 3));
    }

    [Fact]
    public void NeuronsAreAddedAndDeleted()
    {
        Perceptron net = Net221();

        // The new output neuron is linked to every neuron of layer 1, and a position already taken
        // cannot be added again.
        Assert.True(net.Add(2, 1, Neuron.NOutput, 2));
        Assert.True(net.getElem(2, 1).kernel.Exist(1, 0) && net.getElem(2, 1).kernel.Exist(1, 1));
        Assert.True(net.Add(0, 2));
        Assert.False(net.Add(2, 1, Neuron.NOutput, 2));
        Assert.False(net.Add(0, 2));
        Assert.Equal(3, net.GetLCount());
        Assert.Equal(new[] { 3, 2, 2 }, net.GetNCount());

        // Links leaving (1,1) are removed first; a second Del of the same neuron fails and leaves
        // no element there.
        foreach (Coordinate c in net.GetLinks(1, 1))
        {
            net.DelLink((uint)c.x, (uint)c.y, 1, 1);
        }
        Assert.True(net.Del(1, 1));
        Assert.False(net.Del(1, 1));
        Assert.Null(net.getElem(1, 1));
        Assert.Equal(new[] { 3, 1, 2 }, net.GetNCount());

        // Adding (0,2) makes three inputs, and the two output neurons give two values.
        net.Run(new[] { 0.4, 0.8, 0.1 });
        Assert.Equal(2, net.GetOutput().Length);

        // Links to a deleted neuron go with it, and the later positions of its layer move down.
        Perceptron small = Net221();
        Func<double, double> sigm = x => 1 / (1 + Math.Exp(-small.SIGM_ALFA * x));
        Assert.True(small.Del(1, 0));
        // Only the former h1 remains to feed the output, weighted −1.0.
        Assert.Equal(sigm(-1.0 * sigm(1.0 * 0.4 + 0.75 * 0.8 + 0.2) - 0.3), Output(small, 0.4, 0.8), 12);

        // An empty net accepts neurons at positions and layers beyond any yet filled.
        Perceptron deep = new Perceptron();
        Assert.True(deep.Add(1, 11, Neuron.NHiden, 2));
        Assert.True(deep.Add(11, 1, Neuron.NHiden, 2));
    }

    [Fact]
    public void ExportedNetworkImportsWithItsOutputs()
    {
        Perceptron net = Net221();
        double expected = Output(net, 0.4, 0.8);
        Perceptron copy = new Perceptron();

        // The copy has the same neuron counts and gives exactly the same output.
        copy.SetMPL(net.GetMPL());
        Assert.Equal(expected, Output(copy, 0.4, 0.8));
        Assert.Equal(net.GetNCount(), copy.GetNCount());

        List<Elem> list = net.GetMPL();
        Elem first = net.getElem(1, 0);
        list.Add(new Elem { x = 1, y = 0, kernel = new Neuron() });
        copy.SetMPL(list);
        // copy holds net's own Elem objects, and the extra entry for (1,0) neither replaces the
        // first one nor changes the counts.
        Assert.Same(first, copy.getElem(1, 0));
        Assert.Equal(new[] { 2, 2, 1 }, copy.GetNCount());
    }
}
