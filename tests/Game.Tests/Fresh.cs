using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh start of the program for each test: no objects, a new save file, the host's scenes.</summary>
public abstract class Fresh : IDisposable
{
    static readonly (FieldInfo, object)[] initial = typeof(GameManager).Assembly.GetTypes()
        .Where(t => !t.Name.Contains('<') && !t.IsGenericTypeDefinition)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();

    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    protected Fresh()
    {
        Restart();
        AndroidJavaObject.PayAnswer = "1";
        AndroidJavaObject.ShareAnswer = "1";
        Application.platform = RuntimePlatform.Android;
        Host.Setup();
    }

    /// <summary>A new start of the program on the same save file.</summary>
    protected void Restart()
    {
        Engine.Reset();
        // The scripts keep static state: a new start of the program begins with their initial values
        // (a type initializer runs only once, so they are read before the first test; lists start empty).
        foreach (var (f, v) in initial)
            f.SetValue(null, v == null || v is string || v.GetType().IsValueType ? v : Activator.CreateInstance(v.GetType()));
        PlayerPrefs.path = prefs;
    }

    public void Dispose()
    {
        Engine.Reset();
        File.Delete(prefs);
    }
}
