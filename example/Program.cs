using System;
using GetQT;

// Prints the DQT tables that QTClass.process finds in each JPEG named on the command line.
foreach (string path in args)
{
    var tables = new QTClass(path).process();
    if (tables == null)
    {
        Console.WriteLine($"{path}: not found");
        continue;
    }
    Console.WriteLine($"{path}: {tables.Count} table(s)");
    foreach (var qt in tables)
    {
        Console.WriteLine($"  slot {qt.DestID}, {qt.Precision}-bit, Quality {qt.Quality:0.##}, Scaling {qt.Scaling:0.##}, variance {qt.variance:0.##}");
        for (int row = 0; row < 8; row++)
            Console.WriteLine("    " + string.Join(" ", Array.ConvertAll(qt.QT[(row * 8)..(row * 8 + 8)], v => v.ToString().PadLeft(4))));
    }
}
