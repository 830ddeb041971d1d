// The start program: builds the scene that Unity held, then hands it to the player (commands on standard input).
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        BeamsScene.Build();
        UnityPlayer.Run(Console.In, Array.IndexOf(args, "--touch") >= 0);
    }
}
