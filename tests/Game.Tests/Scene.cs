// The tests' one helper: a clean engine for each test, objects built as a scene holds them, frames run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Scene : IDisposable
{
    /// <summary>
    /// One fresh temp folder per test, so saved prefs never carry over between tests.
    /// </summary>
    readonly string prefsDir = Path.Combine(Path.GetTempPath(), "bob-tests-" + Guid.NewGuid().ToString("N"));

    protected Scene()
    {
        Directory.CreateDirectory(prefsDir);
        // Set before Host.Reset, so the reset engine starts with this test's folder in place.
        Environment.SetEnvironmentVariable("UNITY_PREFS_DIR", prefsDir);
        Host.Reset();
        // Puts back the game statics as first captured, undoing singletons and event handlers left
        // by earlier tests.
        foreach (var (f, v) in gameStatics) f.SetValue(null, v);
    }

    // The game's static fields (singletons, static events, lazy data) as a fresh start has them.
    static readonly List<(FieldInfo, object)> gameStatics = SnapshotGameStatics();

    static List<(FieldInfo, object)> SnapshotGameStatics()
    {
        var list = new List<(FieldInfo, object)>();
        foreach (var t in typeof(Level).Assembly.GetTypes())
        {
            if (t.ContainsGenericParameters) continue;
            // Static constructors are run before the values are read, so the snapshot holds
            // initialized values. Open generic types are skipped because their statics cannot be
            // read, and const and readonly fields because they cannot be set back.
            RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) list.Add((f, f.GetValue(null)));
        }
        return list;
    }

    public void Dispose()
    {
        Host.Reset();
        // A folder that cannot be deleted must not fail the test.
        try { Directory.Delete(prefsDir, true); } catch (IOException) { }
    }

    /// <summary>A GameObject holding the given components, under a parent if one is given.</summary>
    public static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        // worldPositionStays false keeps the local position, rotation and scale as given.
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>Adds a component with its serialized fields set first, as a scene would before Awake.</summary>
    public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        bool wasActive = go.activeSelf;
        // While the object is inactive, Awake and OnEnable wait until every field is set. An
        // object that was inactive stays inactive.
        go.SetActive(false);
        var c = go.AddComponent<T>();
        foreach (var (f, v) in fields) Set(c, f, v);
        go.SetActive(wasActive);
        return c;
    }

    // A call the game makes to an internal or private method (a Type as target: a static one).
    public static object Call(object target, string method, params object[] args)
    {
        var t = target as Type ?? target.GetType();
        // An overloaded method name throws AmbiguousMatchException here.
        return t.GetMethod(method, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target is Type ? null : target, args);
    }

    public static void Set(object target, string field, object value) => Field(target.GetType(), field).SetValue(target, value);
    public static T Get<T>(object target, string field) => (T)Field(target.GetType(), field).GetValue(target);

    static FieldInfo Field(Type t, string name)
    {
        // Private fields of base classes are not returned for the derived type, so each base type
        // is searched in turn.
        for (; t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) return f;
        }
        throw new MissingFieldException(name);
    }

    public static void Frames(int count, float seconds = 1f / 60f)
    {
        for (int i = 0; i < count; i++) Host.Step(seconds);
    }

    /// <summary>
    /// A part frame counts as a whole one at 60 fps: 2.5 s is 150 frames.
    /// </summary>
    public static void Seconds(float seconds) => Frames((int)Math.Ceiling(seconds * 60f));
}
