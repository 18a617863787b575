/*
 * Models one neuron on top of Synapse's keyed link table. Constructors fill the table and set
 * activation type, slope and threshold, setInput writes each link's incoming value, and Run turns
 * those values into output. Computing neurons take the weighted sum minus threshold and pass it
 * through tanh or the logistic curve, while input neurons copy a link's input straight to output.
 * dActive gives the activation's slope written in terms of an output value. SetAttr and GetAttr
 * read and write slope, activation type and neuron type by attribute number.
 */
using System;
using System.Collections.Generic;

public class Neuron : Synapse
{
    /// <summary>
    /// Slope factor multiplied into the activation input and into dActive's result.
    /// </summary>
    private double Alpha;
    private uint atype;
    /// <summary>
    /// The first two constructors leave this at 0, and Run treats any value other than NInput as a
    /// computing neuron.
    /// </summary>
    private uint ntype;
    private double threshold;
    private double output;
    private double sum;


    /// <summary>
    /// Attribute numbers accepted by SetAttr and GetAttr.
    /// </summary>
    public static uint ATTR_ATYPE = 0;
    public static uint ATTR_NTYPE = 1;
    public static uint ATTR_ALPHA = 2;

    /// <summary>
    /// Activation codes; Active and dActive only tell 1 (tanh) from the rest, so SIGM, EXP and Null
    /// all use the logistic curve.
    /// </summary>
    public static uint TH = 1;
    public static uint SIGM = 2;
    public static uint EXP = 3;

    public static uint Null = 0;
    public static uint NInput = 1;
    public static uint NHiden = 2;
    public static uint NOutput = 3;

    //Constructor
    public Neuron(uint _layer, uint _count, uint _atype, double _alpha)
    {
        // If a step throws before completed is set, the finally block disposes the base before the
        // exception leaves the constructor.
        bool completed = false;
        try
        {
            this.atype = _atype;
            this.output = 0;
            this.Alpha = _alpha;
            this.threshold = this.getRand();

            // Links to (_layer, 0) through (_layer, _count-1) with random weights, e.g. _layer 2
            // and _count 3 give keys "2,0", "2,1" and "2,2"; getRand and each Add pause 50 ms, so
            // this takes at least (_count+1)×50 ms.
            for (uint i = 0; i < _count; i++)
            {
                this.Add((int)_layer, (int)i);
            }
            completed = true;
        }
        finally
        {
            if (!completed)
            {
                base.Dispose(true);
            }
        }
    }
    /// <summary>
    /// Links the neuron to each given coordinate; a repeated coordinate gives one link.
    /// </summary>
    public Neuron(Coordinate[] _links, uint _atype, double _alpha)
    {
        bool completed = false;
        try
        {
            this.atype = _atype;
            this.output = 0;
            this.Alpha = _alpha;
            this.threshold = this.getRand();

            for (int i = 0; i < _links.Length; i++)
            {
                this.Add(_links[i].x, _links[i].y);
            }
            completed = true;
        }
        finally
        {
            if (!completed)
            {
                base.Dispose(true);
            }
        }
    }
    /// <summary>
    /// Input neuron with one link stored under key "0,0". SetWeight only changes an existing key, so
    /// unless _x and _y both format to "0" the link keeps its random weight.
    /// </summary>
    public Neuron(uint _x, uint _y)
    {
        bool completed = false;
        try
        {
            this.atype = Neuron.Null;
            this.output = 0;
            this.ntype = Neuron.NInput;
            this.Add(0, 0);
            this.SetWeight((int)_x, (int)_y, 1.0);
            this.setThreshold(0);
            completed = true;
        }
        finally
        {
            if (!completed)
            {
                base.Dispose(true);
            }
        }
    }
    /// <summary>
    /// Input neuron with no links, so Run leaves output at 0; Alpha keeps its default of 0.
    /// </summary>
    public Neuron()
    {
        bool completed = false;
        try
        {
            this.atype = Neuron.Null;
            this.output = 0;
            this.ntype = Neuron.NInput;
            this.setThreshold(0);
            completed = true;
        }
        finally
        {
            if (!completed)
            {
                base.Dispose(true);
            }
        }
    }
    private void Dispose_unmanaged()
    {
    }

    //Functions
    public bool SetAttr(uint _attr, double _param)
    {
        if (_attr == Neuron.ATTR_ALPHA)
        {
            this.Alpha = _param;
            return true;
        }
        if (_attr == Neuron.ATTR_ATYPE)
        {
            // The cast truncates, so 2.7 selects SIGM; values above 3 return false and keep the
            // old type.
            switch ((uint)_param)
            {
                case 0: this.atype = Neuron.Null; break;
                case 1: this.atype = Neuron.TH; break;
                case 2: this.atype = Neuron.SIGM; break;
                case 3: this.atype = Neuron.EXP; break;
                default: { return false; }
            }
            return true;
        }
        if (_attr == Neuron.ATTR_NTYPE)
        {
            uint _ntype = (uint)_param;
            // Zero is rejected, so ntype cannot be set back to 0 through this method.
            switch (_ntype)
            {
                case 1: this.ntype = Neuron.NInput; break;
                case 2: this.ntype = Neuron.NHiden; break;
                case 3: this.ntype = Neuron.NOutput; break;
                default:
                    {
                        return false;
                    }
            }
            return true;
        }
        return false;
    }

    public double GetAttr(uint _attr)
    {
        if (_attr == Neuron.ATTR_ALPHA)
        {
            return this.Alpha;
        }
        if (_attr == Neuron.ATTR_ATYPE)
        {
            return this.atype;
        }
        if (_attr == Neuron.ATTR_NTYPE)
        {
            return this.ntype;
        }
        // Unknown attribute numbers give 0, the same value a Null activation type returns.
        return 0;
    }

    public double getOutput()
    {
        return this.output;
    }
    public double getSum()
    {
        return this.sum;
    }

    public void setThreshold(double _in)
    {
        this.threshold = _in;
    }
    public double getThreshold()
    {
        return this.threshold;
    }
    public void setInput(double _in, int _x, int _y)
    {
        // Inputs for keys with no link are dropped without notice.
        if (this.synapse_links.ContainsKey(_x.ToString() + "," + _y.ToString()))
        {
            this.synapse_links[_x.ToString() + "," + _y.ToString()].@in = _in;
        }
    }

    public void Run()
    {
        double v_tmp;

        this.sum = 0;

        // Example: weights 0.5 and 0.2, inputs 1 and 2, threshold 0.3 give sum 0.5+0.4-0.3 = 0.6,
        // which then goes through Active.
        if (this.ntype != NInput)
        {
            foreach (KeyValuePair<String, SynapseWeight> item in this.synapse_links)
            {
                v_tmp = item.Value.weight * item.Value.@in;
                this.sum += v_tmp;
            }
            this.sum -= this.threshold;
            this.output = this.Active(this.sum);
        }
        else
        {
            // Output ends as the input of whichever link the dictionary enumerates last, and sum
            // stays 0; with no links output keeps its previous value.
            foreach (KeyValuePair<String, SynapseWeight> item in this.synapse_links)
            {
                this.output = item.Value.@in;
            }
        }
    }

    public double getCount()
    {
        return this.synapse_links.Count;
    }

    /// <summary>
    /// Expects an activation output, not a sum: tanh's slope is Alpha·(1-y)(1+y) and the logistic
    /// slope is Alpha·y(1-y), so y = 0.5 with Alpha 1 gives 0.25.
    /// </summary>
    public double dActive(double _in)
    {
        switch (this.atype)
        {
            case 1: return this.Alpha * (1 - _in) * (1 + _in);
            case 2: return this.Alpha * _in * (1 - _in);
            default: return this.Alpha * _in * (1 - _in);
        }
    }
    private double Active(double _in)
    {
        double _res = 0.0;
        // Example: sum 0 with any Alpha gives 0.5 on the logistic path and 0 on the tanh path.
        switch (this.atype)
        {
            case 1:
                {
                    _res = Math.Tanh(this.Alpha * _in);
                }
                break;
            case 2:
                {
                    _res = 1 / (1 + Math.Exp(-this.Alpha * _in));
                }
                break;
            default:
                {
                    _res = 1 / (1 + Math.Exp(-this.Alpha * _in));
                }
                break;
        }

        return (_res);
    }

    /// <summary>
    /// The finally block makes the base release its links even if Dispose_unmanaged throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                this.Dispose_unmanaged();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
        {
            base.Dispose(false);
        }
    }
}
