using System;
using System.IO;
using System.Reflection;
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
        // The scripts keep static state: a new start of the program begins with their initial values.
        foreach (Type t in typeof(GameManager).Assembly.GetTypes())
        {
            if (t.Name.Contains('<') || t.IsGenericTypeDefinition) continue;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            t.TypeInitializer?.Invoke(null, null);
        }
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
