using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh start of the program for each test: no objects, a new save file, the host's scenes.</summary>
public abstract class Fresh : IDisposable
{
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    protected Fresh()
    {
        Engine.Reset();
        PlayerPrefs.path = prefs;
        AndroidJavaObject.PayAnswer = "1";
        AndroidJavaObject.ShareAnswer = "1";
        Application.platform = RuntimePlatform.Android;
        Host.Setup();
    }

    public void Dispose()
    {
        Engine.Reset();
        File.Delete(prefs);
    }
}
