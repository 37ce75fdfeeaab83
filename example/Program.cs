// Starts the scene and plays it from commands read one a line on standard input.
using System;

var scene = new Scene();
Console.WriteLine("Scene loaded. Commands: frames N, press|hold|release KEY, axis NAME VALUE, place NAME X Y Z [YAW], click inventory N|container N|use|take|close, screen, inspect NAME");
for (string line; (line = Console.ReadLine()) != null;)
{
    scene.Run(line);
}
