/*
 * Keeps a neuron's incoming links in a dictionary keyed by "x,y" text, each entry a SynapseWeight
 * holding an input value and a weight. Add creates links only for new keys, while SetWeight,
 * InitSynapse, Del and Exist act on existing keys and otherwise do nothing or report false. Random
 * weights come from a fresh Random built after a 50 ms pause on each call. Disposal follows the
 * standard pattern, with subclasses overriding Dispose(bool).
 */
using System;
using System.Collections.Generic;

/// <summary>
/// One link: source coordinate, latest input value written through Neuron.setInput, and weight.
/// </summary>
public class SynapseWeight
{
    public int x;
    public int y;
    public double @in;
    public double weight;
    public double delta_w;
}

public class Synapse : IDisposable
{
    /// <summary>
    /// Keys are x and y decimal strings joined by a comma: (1,23) gives "1,23".
    /// </summary>
    public Dictionary<String, SynapseWeight> synapse_links;

    public Synapse() 
    {
        this.synapse_links = new Dictionary<string, SynapseWeight>();
    }
    /// <summary>
    /// Disposes the dictionary only if it implements IDisposable.
    /// </summary>
    private void Dispose_synapse_links()
    {
        if (this.synapse_links is IDisposable spointer)
        {
            spointer.Dispose();
        }
    }

    /// <summary>
    /// Gives an existing link a new weight in [0, 1) and returns true, or returns false for an
    /// unknown key; the 50 ms pause happens in both cases.
    /// </summary>
    public bool InitSynapse(int _x, int _y)
    {
        System.Random random = null;

        System.Threading.Thread.Sleep(50);
        random = new System.Random();
        
        if(this.synapse_links.ContainsKey(_x.ToString() + "," + _y.ToString()))
        {
            this.synapse_links[_x.ToString() + "," + _y.ToString()].weight = random.NextDouble();

            return true;
        }
        else
        {
            return false;
        }
    }
    public void SetWeight(int _x, int _y, double _in)
    {
        if (this.synapse_links.ContainsKey(_x.ToString() + "," + _y.ToString()))
        {
            this.synapse_links[_x.ToString() + "," + _y.ToString()].weight = _in;
        }
    }
    public void Del(int _x, int _y)
    {
        if (this.synapse_links.ContainsKey(_x.ToString() + "," + _y.ToString()))
        {
            this.synapse_links.Remove(_x.ToString() + "," + _y.ToString());
        }
    }
    /// <summary>
    /// The third argument becomes the weight, while the input starts at 0; a key already present
    /// keeps its first weight.
    /// </summary>
    public void Add(int _x, int _y, double _in)
    {
        SynapseWeight link_neuron = null;

        if(!this.synapse_links.ContainsKey(_x.ToString() + "," + _y.ToString()))
        {
            link_neuron = new SynapseWeight();

            link_neuron.x = _x;
            link_neuron.y = _y;
            link_neuron.@in = 0;
            link_neuron.weight = _in;

            this.synapse_links.Add(_x.ToString() + "," + _y.ToString(), link_neuron);
        }
    }
    /// <summary>
    /// Same as the three-argument Add but with a weight from getRand, so each new link costs a 50
    /// ms pause.
    /// </summary>
    public void Add(int _x, int _y)
    {
        SynapseWeight link_neuron = null;

        if (!this.synapse_links.ContainsKey(_x.ToString() + "," + _y.ToString()))
        {
            link_neuron = new SynapseWeight();

            link_neuron.x = _x;
            link_neuron.y = _y;
            link_neuron.@in = 0;
            link_neuron.weight = this.getRand();

            this.synapse_links.Add(_x.ToString() + "," + _y.ToString(), link_neuron);
        }
    }

    /// <summary>
    /// Returns a value in [0, 1) from a new Random created after a 50 ms pause.
    /// </summary>
    public double getRand()
    {
        System.Random random = null;

        System.Threading.Thread.Sleep(50);
        random = new System.Random();

        double res = random.NextDouble();

        return res;
    }

    public bool Exist(int _x, int _y)
    {
        if(this.synapse_links.ContainsKey(_x.ToString() + "," + _y.ToString()))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns copies holding only x, y and weight, so changing the list never alters the stored
    /// links.
    /// </summary>
    public List<SynapseWeight> getSynapses()
    {
        SynapseWeight link_neuron = null;
        List<SynapseWeight> listlink_neuron = null;

        listlink_neuron = new List<SynapseWeight>();

        foreach (KeyValuePair<String, SynapseWeight> item in this.synapse_links)
        {
            link_neuron = new SynapseWeight();

            link_neuron.x = item.Value.x;
            link_neuron.y = item.Value.y;
            link_neuron.weight = item.Value.weight;

            listlink_neuron.Add(link_neuron);
        }
        return listlink_neuron;
    }
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.Dispose_synapse_links();
        }
    }

    /// <summary>
    /// Runs the disposing path and suppresses finalization of this object.
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
