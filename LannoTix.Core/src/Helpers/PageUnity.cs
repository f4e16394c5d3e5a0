/*
 * Keeps a static registry of page factories keyed by a type's full name. Register adds or replaces
 * a factory, and Resolve calls it to build a new page or throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

namespace LannoTix.Core.Helpers;

public class PageUnity
{
    private static readonly Dictionary<string, Func<ContentPage>> PageCreators = new Dictionary<string, Func<ContentPage>>();

    public static void Register<T>(Func<ContentPage> creator)
    {
        // Only the name of T serves as the key; T is never checked against the type of the page
        // the factory returns.
        string name = typeof(T).ToString();
        if (PageCreators.ContainsKey(name))
        {
            PageCreators[name] = creator;
        }
        else
        {
            PageCreators.Add(name, creator);
        }
    }

    private static ContentPage? PrivateResolve<T>() where T : class
    {
        string name = typeof(T).ToString();
        if (PageCreators.TryGetValue(name, out var creator))
        {
            return creator();
        }

        throw new KeyNotFoundException(name.ToString());
    }
    public static ContentPage Resolve<T>() where T : class
    {
        return PrivateResolve<T>();
    }
}
