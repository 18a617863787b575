using System;
using System.Globalization;

// Builds a 2-3-1 network, runs it on the two input values given on the command line and prints
// the output layer's values.
Perceptron net = new Perceptron(new[] { 2, 3, 1 });

net.Run(new[] { double.Parse(args[0], CultureInfo.InvariantCulture), double.Parse(args[1], CultureInfo.InvariantCulture) });

foreach (double value in net.GetOutput())
{
    Console.WriteLine(value.ToString(CultureInfo.InvariantCulture));
}
