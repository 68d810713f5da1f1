using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Does the engine's part at start: builds in code the objects that the scenes and prefabs hold,
/// registers the scenes and loads the first one. Art and sound are blank placeholders.
/// </summary>
public static partial class GameBuilder
{
    public const string FirstScene = "Loading";

    static Sprite blankSprite;

    /// <summary>Starts the game as the player does: the first scene loads, then the game's own code goes
    /// on. A level scene can be the first, as when the game is started in the editor from it.</summary>
    public static void Boot(string saveFolder, string firstScene = FirstScene)
    {
        Engine.Reset();
        Directory.CreateDirectory(saveFolder);
        Application.persistentDataPath = saveFolder;
        blankSprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
        Engine.RegisterScene(FirstScene, BuildLoading);
        Engine.RegisterScene(Level.Intro.ToString(), BuildIntro);
        Engine.RegisterScene(Level.MainMenu.ToString(), BuildMainMenu);
        Engine.RegisterScene(Level.LevelTemplate.ToString(), BuildLevelTemplate);
        Engine.LoadFirstScene(firstScene);
    }

    #region Helpers
    /// <summary>A new object, under the parent when one is given.</summary>
    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>A new object holding T.</summary>
    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    /// <summary>A panel that the scene keeps inactive until it is switched on.</summary>
    static GameObject Panel<T>(string name, Transform parent) where T : Component
    {
        var panel = Obj(name, parent, false);
        Filled<T>(panel);
        return panel;
    }

    static GameObject Prefab(string name)
    {
        return Engine.NewPrefab(name);
    }

    /// <summary>
    /// Gives the serialized fields that the scene left empty what the engine's serializer would
    /// give them (empty strings, arrays and lists, new [Serializable] objects), and a placeholder
    /// for each reference: a child object holding the component, a blank prefab, sprite or clip.
    /// </summary>
    static void Fill(object target, GameObject owner, int depth = 0)
    {
        foreach (var f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.IsNotSerialized || f.IsInitOnly) continue;
            var t = f.FieldType;
            var value = f.GetValue(target);
            if (value is UnityEngine.Object o ? o : value != null)
            {
                if (!(value is UnityEngine.Object) && t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass && depth < 3)
                    Fill(value, owner, depth + 1);
                continue;
            }
            if (t == typeof(string)) f.SetValue(target, "");
            else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) f.SetValue(target, Activator.CreateInstance(t));
            else if (t == typeof(GameObject)) f.SetValue(target, f.Name.EndsWith("Prefab") || f.Name.EndsWith("Preafab") ? Prefab(f.Name) : Obj(f.Name, owner.transform));
            else if (t == typeof(Transform)) f.SetValue(target, Obj(f.Name, owner.transform).transform);
            else if (t == typeof(Sprite)) f.SetValue(target, blankSprite);
            else if (t == typeof(AudioClip)) f.SetValue(target, new AudioClip(f.Name));
            else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && depth < 3)
            {
                var child = Obj(f.Name, owner.transform);
                var c = child.AddComponent(t);
                f.SetValue(target, c);
                Fill(c, child, depth + 1);
            }
            else if (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && depth < 3)
            {
                var v = Activator.CreateInstance(t, true);
                Fill(v, owner, depth + 1);
                f.SetValue(target, v);
            }
        }
    }

    /// <summary>Adds T to the object and fills what the scene leaves to placeholders.</summary>
    static T Filled<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        var c = go.AddComponent<T>();
        setup?.Invoke(c);
        Fill(c, go);
        return c;
    }
    #endregion
}
