/*
 * Builds and evaluates a layered feed-forward network. All neurons live in one dictionary, and the
 * array ncount holds how many neurons each layer has. Key changes go through the constructors,
 * Add, Del and SetMPL, and each keeps ncount in step, so Run and GetOutput can walk positions
 * 0..count-1 of every layer. Run feeds an input array into layer 0, then computes each later layer
 * in order, with each neuron pulling the outputs of the neurons its synapses name. Links and
 * weights sit in each neuron's own synapse table, keyed by the source's "x,y", and are edited
 * through AddLink, DelLink and setWeight.
 */
using System;
using System.Collections.Generic;

//---------------------------------
// Начальная версия 4 февраля 2020
//---------------------------------
public class Perceptron : IDisposable
{
    // Коэффициент для сигмоидальной активации
    public double SIGM_ALFA = 2;
    // Коэффициент для тангенциальной активации
    public double TANH_ALFA = 0.5;

    /// <summary>
    /// Neurons are keyed by the decimal layer index and the decimal position joined by a comma. For
    /// example, layer 2 position 5 gives "2,5".
    /// </summary>
    private Dictionary<string, Elem> mpl;

    /// <summary>
    /// The array's length is the layer count, and positions in layer l are expected to run
    /// 0..ncount[l]-1.
    /// </summary>
    private int[] ncount;     // динамический массив в котором хранится кол-во нейронов на уровне (т.е. массив массивов)

    // конструктор
    public Perceptron(int[] _ncount)
    {
        // Layers must be built in order, because Add sizes each new neuron from the count of the
        // previous layer. Layer 0 gets plain input neurons, the last layer NOutput and the others
        // NHiden, all with the SIGM activation.
        mpl = new Dictionary<string, Elem>();
        ncount = new int[0];

        for (int l = 0; l < _ncount.Length; l++)
        {
            for (int n = 0; n < _ncount[l]; n++)
            {
                if (l == 0)
                {
                    // Input neurons use the two-argument Add, since the four-argument one reads
                    // the count of layer x-1, which layer 0 does not have.
                    Add((uint)l, (uint)n);
                    // т.к. это входной нейрон у него нет входных синапсов, а есть только выходные
                    // необходимо по входному нейронов добавить фиктивные нейроны, 
                    // с которыми входной нейрон будет связан синапсами
                    AddLink((uint)l, (uint)n, 0, 0);
                }
                else if (l == _ncount.Length - 1)
                {
                    // The last layer is reached only when l is not 0, so a one-layer network gets
                    // only input neurons.
                    Add((uint)l, (uint)n, Neuron.NOutput, Neuron.SIGM);
                }
                else
                {
                    Add((uint)l, (uint)n, Neuron.NHiden, Neuron.SIGM);
                }
            }
        }
    }

    /// <summary>
    /// Starts with no layers; neurons come later through Add or SetMPL.
    /// </summary>
    public Perceptron()
    {
        mpl = new Dictionary<string, Elem>();
        ncount = new int[0];
    }

    // Освобождаем управляемые ресурсы
    private void FreeManaged()
	{
		// After this, methods that read ncount, such as Run, GetLCount and GetOutput, can no
		// longer be used.
		ncount = null;

		if (mpl is IDisposable)
        {
			( mpl as IDisposable).Dispose();
		}
	}


    //-----------------------------------------------
    // Рассчет сети
    //-----------------------------------------------
    public void Run(double[] _in)
    {
        // _in needs at least ncount[0] entries. Layers go in increasing order, so every neuron of
        // layer l-1 has its new output before layer l reads it.
        for (int l = 0; l < ncount.Length; l++)
        {
            for (int n = 0; n < ncount[l]; n++)
            {
                if (l == 0)
                {
                    // Each input value goes to the input neuron at the same position, through its
                    // placeholder link (0,0).
                    CalcNeuron(_in[n],l,n);
                }
                else
                {
                    CalcNeuron(l, n);
                }
            }
        }
    } // EO Run

    public List<Elem> GetMPL()
    {
        List<Elem> lst = null;

        lst = new List<Elem>();

        foreach (KeyValuePair<string, Elem> item in mpl)
        {
            // The list holds the same Elem objects as the dictionary, so changing one changes the
            // live network.
            lst.Add(item.Value);
        }

        return lst;
    }

    public void SetMPL(List<Elem> lst)
    {
        Elem el = null;

        string key = null;

        // The previous neurons and counts are dropped and rebuilt from lst alone.
        mpl = new Dictionary<string, Elem>();
        ncount = new int[0];

        foreach (Elem item in lst)
        {
            el = item;
            // ncount grows to cover layer x and leaves any skipped layers at 0; for example, with
            // length 2 and x = 5 it becomes length 6.
            if (el.x >= ncount.Length)
            {
                if (el.x == ncount.Length)
                {
                    Array.Resize(ref ncount, ncount.Length + 1);
                }
                if (el.x > ncount.Length)
                {
                    Array.Resize(ref ncount, (int)el.x + 1);
                }
            }

            key = el.x.ToString() + "," + el.y.ToString();
            try
            {
                // A duplicate x,y throws before the count is raised, so it is reported on the
                // console and skipped without changing ncount.
                mpl.Add(key, el);
                ncount[el.x]++;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception Des:\n   {0}", e.Message);
            }
        }
    }

    public void setActivationAll(uint _func)
    {
        foreach (KeyValuePair<string, Elem> item in mpl)
        {
           // Every neuron gets the same activation type, input neurons included.
           item.Value.kernel.SetAttr(Neuron.ATTR_ATYPE, _func);
        }
    }

    public bool SetAttr(uint _x, uint _y, uint _attr, double _param)
    {
        
        // A missing neuron gives false here and 0 from GetAttr, with no exception.
        if(mpl.ContainsKey(_x.ToString() + "," + _y.ToString()))
            return mpl[_x.ToString() + "," + _y.ToString()].kernel.SetAttr(_attr, _param);

        return false;
    }

    public double GetAttr(uint _x, uint _y, uint _attr)
    {
        
        if(mpl.ContainsKey(_x.ToString() + "," + _y.ToString()))
            return mpl[_x.ToString() + "," + _y.ToString()].kernel.GetAttr(_attr);

        return 0;
    }

    //===============================================
    // Атрибуты нейрона
    //===============================================
    public void setThreshold(uint _x, uint _y, double _in)
    {
        if (mpl.ContainsKey(_x.ToString() + "," + _y.ToString()))
            mpl[_x.ToString() + "," + _y.ToString()].kernel.setThreshold(_in);

    }
    //===============================================
    // Атрибуты синапса
    //===============================================
    public void setWeight(uint _x1, uint _y1, uint _x2, uint _y2)
    {
        double rand;

        if (mpl.ContainsKey(_x1.ToString() + "," + _y1.ToString()))
        {
            // A missing link is created first, so when the neuron exists, the call ends with a
            // weight from the neuron's getRand.
            if (!mpl[_x1.ToString() + "," + _y1.ToString()].kernel.Exist((int)_x2, (int)_y2))
            {
                mpl[_x1.ToString() + "," + _y1.ToString()].kernel.Add((int)_x2, (int)_y2);
            }

            rand = mpl[_x1.ToString() + "," + _y1.ToString()].kernel.getRand();
            mpl[_x1.ToString() + "," + _y1.ToString()].kernel.SetWeight((int)_x2, (int)_y2, rand);
        }
    }
    public void setWeight(uint _x1, uint _y1, uint _x2, uint _y2, double _in)
    {
        if (mpl.ContainsKey(_x1.ToString() + "," + _y1.ToString()))
        {
            // Unlike the four-argument overload, this one only changes a link that already exists
            // and never adds one.
            if (mpl[_x1.ToString() + "," + _y1.ToString()].kernel.Exist((int)_x2, (int)_y2))
            {
                mpl[_x1.ToString() + "," + _y1.ToString()].kernel.SetWeight((int)_x2, (int)_y2, _in);
            }
        }
    }
    //===============================================
    // Атрибуты персептрона
    //===============================================
    public Elem getElem(int _x, int _y)
    {
        // Negative coordinates give keys that no neuron has, so they return null.
        if (mpl.ContainsKey(_x.ToString() + "," + _y.ToString()))
            return mpl[_x.ToString() + "," + _y.ToString()];
        return null;
    }
    public int GetLCount()
    {
        int lcount = ncount.Length;

        return lcount;
    }

    public int[] GetNCount()
    {
        int[] list = null;

        list = new int[0];

        // Callers get a copy and cannot change ncount through it.
        Array.Resize(ref list, ncount.Length);

        Array.Copy(ncount, list, ncount.Length);

        return list;
    }

    public bool Add(uint _x, uint _y, uint _ntype, uint _atype)
    {
        Elem el = null;

        if (!mpl.ContainsKey(_x.ToString() + "," + _y.ToString()))
        {
            el = new Elem();

            el.x = _x;
            el.y = _y;

            // Same growth as in SetMPL: layers skipped by a large _x are created with count 0.
            if (_x >= ncount.Length)
            {
                if (_x == ncount.Length)
                {
                    Array.Resize(ref ncount, ncount.Length + 1);
                }
                if (_x > ncount.Length)
                {
                    Array.Resize(ref ncount, (int)_x + 1);
                }
            }

            // SIGM uses SIGM_ALFA, and TH and EXP use TANH_ALFA. The double is passed by
            // value, so changing the fields later does not affect neurons already built.
            if (_atype == Neuron.SIGM)
            {
                // The neuron is told the previous layer and how many neurons that layer holds at
                // this moment, so that layer must be filled first; _x must be at least 1 here.
                el.kernel = new Neuron(_x - 1, (uint)ncount[_x - 1], Neuron.SIGM, SIGM_ALFA);
            }
            else if (_atype == Neuron.TH)
            {
                el.kernel = new Neuron(_x - 1, (uint)ncount[_x - 1], Neuron.TH, TANH_ALFA);
            }
            else if (_atype == Neuron.EXP)
            {
                el.kernel = new Neuron(_x - 1, (uint)ncount[_x - 1], Neuron.EXP, TANH_ALFA);
            }

            // The neuron type is stored as an attribute after construction.
            el.kernel.SetAttr(Neuron.ATTR_NTYPE, _ntype); // тип нейрона

            mpl.Add(_x.ToString() + "," + _y.ToString(), el);

            // An occupied position never gets here, since it returns false before any change.
            ncount[_x]++;

            return true;
        }

        return false;

    }

    public bool Add(uint _x, uint _y)
    {
        Elem el = null;

        if (!mpl.ContainsKey(_x.ToString() + "," + _y.ToString()))
        {

            if (_x >= ncount.Length)
            {
                if (_x == ncount.Length)
                {
                    Array.Resize(ref ncount, ncount.Length + 1);
                }
                if (_x > ncount.Length)
                {
                    Array.Resize(ref ncount, (int)_x + 1);
                }
            }

            el = new Elem();

            el.x = _x;
            el.y = _y;

            // Input neurons get the parameterless Neuron, with no activation type and no size from
            // a previous layer.
            el.kernel = new Neuron();

            mpl.Add(_x.ToString() + "," + _y.ToString(), el);

            ncount[_x]++;

            return true;
        }

        return false;

    }

    /// <summary>
    /// Links that point to this neuron go with it, and the later positions of its layer move down
    /// by one, so Run and GetOutput find positions 0..count-1. The input neurons keep their
    /// placeholder link (0,0).
    /// </summary>
    public bool Del(uint _x, uint _y)
    {
        Elem el = null;
        SynapseWeight sw = null;

        if (mpl.ContainsKey(_x.ToString() + "," + _y.ToString()))
        {
            // A missing neuron returns false with nothing changed.
            mpl.Remove(_x.ToString() + "," + _y.ToString());

            ncount[_x]--;

            foreach (Elem item in mpl.Values)
            {
                // Input neurons are skipped because their only link is the placeholder (0,0).
                if (item.x != 0)
                {
                    item.kernel.Del((int)_x, (int)_y);
                }
            }

            // Shifting stops at the first missing position. For layer 1 with positions 0..3,
            // deleting 1 moves 2 to 1 and 3 to 2, then stops at 4.
            for (uint n = _y + 1; mpl.ContainsKey(_x.ToString() + "," + n.ToString()); n++)
            {
                el = mpl[_x.ToString() + "," + n.ToString()];
                mpl.Remove(_x.ToString() + "," + n.ToString());
                el.y = n - 1;
                mpl.Add(_x.ToString() + "," + el.y.ToString(), el);

                foreach (Elem item in mpl.Values)
                {
                    if (item.x != 0 && item.kernel.Exist((int)_x, (int)n))
                    {
                        // Links are keyed by the source's coordinates, so each link to the old
                        // position is removed and re-added under the new one, keeping its weight.
                        sw = item.kernel.synapse_links[_x.ToString() + "," + n.ToString()];
                        item.kernel.Del((int)_x, (int)n);
                        item.kernel.Add((int)_x, (int)el.y, sw.weight);
                    }
                }
            }

            return true;
        }

        return false;

    }

    public List<Coordinate> GetLinks(uint _x, uint _y)
    {
        Coordinate crd;

        List<Coordinate> list = null;

        

        list = new List<Coordinate>();

        foreach (KeyValuePair<string, Elem> item in mpl)
        {
            // Collects the neurons whose synapse tables name (_x,_y) as a source, that is, the
            // ones that read its output in CalcNeuron.
            if (item.Value.kernel.synapse_links.ContainsKey(_x.ToString() + "," + _y.ToString()))
            {
                crd = new Coordinate();
                crd.x = (int)item.Value.x;
                crd.y = (int)item.Value.y;

                list.Add(crd);
            }

        }

        return list;
    }
    public void AddLink(uint _x1, uint _y1, uint _x2, uint _y2, double _in)
    {
        // The link is stored on neuron (_x1,_y1) and names (_x2,_y2) as its source; nothing
        // happens if the neuron is missing or the link already exists.
        if (mpl.ContainsKey(_x1.ToString() + "," + _y1.ToString()))
        {
            if (!mpl[_x1.ToString() + "," + _y1.ToString()].kernel.Exist((int)_x2, (int)_y2))
            {
                mpl[_x1.ToString() + "," + _y1.ToString()].kernel.Add((int)_x2, (int)_y2, _in);
            }
        }
    }

    public void AddLink(uint _x1, uint _y1, uint _x2, uint _y2)
    {
        if (mpl.ContainsKey(_x1.ToString() + "," + _y1.ToString()))
        {
            // Without a weight, the neuron's own Add chooses the starting value.
            if (!mpl[_x1.ToString() + "," + _y1.ToString()].kernel.Exist((int)_x2, (int)_y2))
            {
                mpl[_x1.ToString() + "," + _y1.ToString()].kernel.Add((int)_x2, (int)_y2);
            }
        }
    }

    public void DelLink(uint _x1, uint _y1, uint _x2, uint _y2)
    {
        // Nothing happens when the neuron or the link is missing.
        if (mpl.ContainsKey(_x1.ToString() + "," + _y1.ToString()))
        {
            if (mpl[_x1.ToString() + "," + _y1.ToString()].kernel.Exist((int)_x2, (int)_y2))
            {
                mpl[_x1.ToString() + "," + _y1.ToString()].kernel.Del((int)_x2, (int)_y2);
            }
        }
    }

    //-----------------------------------------------
    // Функция расчета нейрона не входного слоя
    //-----------------------------------------------
    public void CalcNeuron(int s, int t)
    {
        SynapseWeight sw = null;
        string key = null;
        string key2 = null;
        List<SynapseWeight> list = null;

        key = s.ToString() + "," + t.ToString();

        // Each synapse names a source neuron, which must exist in mpl or the lookup throws
        // KeyNotFoundException.
        list = mpl[key].kernel.getSynapses();

        foreach (SynapseWeight item in list)
        {
            sw = item;
            key2 = sw.x.ToString() + "," + sw.y.ToString();
            // The source's current output becomes the input for that link; all inputs are set
            // before Run computes the result.
            mpl[key].kernel.setInput(mpl[key2].kernel.getOutput(),sw.x,sw.y);
        }
        mpl[key].kernel.Run();
    }

    //-----------------------------------------------
    // Функция расчета нейрона входного слоя
    //-----------------------------------------------
    public void CalcNeuron(double s, int t, int x)
    {
        string key = null;

        key = t.ToString() + "," + x.ToString();

        // Coordinates (0,0) match the placeholder link the constructor adds to every input neuron.
        mpl[key].kernel.setInput(s, 0, 0);

        mpl[key].kernel.Run();

    }

    //-----------------------------------------------
    // Функция получения выходного значения
    //-----------------------------------------------
	public double[] GetOutput()
	{
		double[] ret = null;

		string key = null;

        // Needs at least one layer, since it reads the last entry of ncount; positions in the last
        // layer must run 0..count-1.
        ret = new double[ncount[ncount.Length - 1]];

        for (int n = 0; n < ncount[ncount.Length - 1]; n++)
        {
            key = (ncount.Length - 1).ToString() + "," + n.ToString();
            ret[n] = mpl[key].kernel.getOutput();
        }

		return ret;
	} // EO GetOutput
    //=============================== PUBLIC =======================================

    #region Члены интерфейса IDisposable
    protected virtual void Dispose(bool disposing)
    {
        // Only managed state is released, by clearing ncount.
        if (disposing)
        {
            //  освобождаем управляемые ресурсы
            FreeManaged();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    #endregion
}
