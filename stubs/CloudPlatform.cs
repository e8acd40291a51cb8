// Stand-in for the experiment cloud platform, a server: ExpStep prints each record it receives and keeps them in order.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CloudPlatformSceneComponent : MonoBehaviour
{
    public List<string[]> Records { get; } = new List<string[]>();

    public void ExpStep(string step, string score, string description, string totalScore)
    {
        Records.Add(new[] { step, score, description, totalScore });
        Console.WriteLine($"platform: step {step}, score {score}, {description}, total {totalScore}");
    }
}
