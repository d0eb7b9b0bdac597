using UnityEngine;
using System.Collections.Generic;

public static class IM_SceneObjects
{
    ///
    /// Возвращает найденные в текущей сцене компоненты указанного типа.

    public static IEnumerable<T> Components<T>(bool include_inactive = true) where T : UnityEngine.Component
    {
        // Если не требуется все компоненты, тогда просто делегируем все вызову FindObjectsOfType.
        if (include_inactive == false)
        {
            Object[] objects = GameObject.FindObjectsOfType(typeof(T));

            for (int i = 0; i < objects.Length; i++)
                yield return (T) objects[i];
        }
        else
        // Иначе, нам нужно проделать всю работу самим.
        {
            // Получить все загруженные объекты типа T, включая неактивные.
            
            Object[] all_objects = Resources.FindObjectsOfTypeAll(typeof(T));
            T current;

            for (int i = 0; i < all_objects.Length; i++)
            {
                // Получить очередной объект.
                current = (T) all_objects[i];

                // Пропустить объекты, помеченные как NotEditable или HideAndDontSave.
                if (current.hideFlags != HideFlags.NotEditable && current.hideFlags != HideFlags.HideAndDontSave)
                    yield return current;
            }
        }
    }
    /// Возвращает список найденных игровых объектов.
    
    public static IEnumerable<GameObject> Objects(bool include_inactive = true)
    {
        // Если не требуется все объекты, делегируйте выполнение методу FindObjectsOfType.
        if (include_inactive == false)
        {
            Object[] objects = GameObject.FindObjectsOfType(typeof(GameObject));

            for (int i = 0; i < objects.Length; i++)
                yield return (GameObject) objects[i];
        }
        else
        // Иначе, нам нужно проделать всю работу самим.
        {
            // Получить все загруженные игровые объекты, включая неактивные.

            Object[] all_objects = Resources.FindObjectsOfTypeAll(typeof(GameObject));
            GameObject current;

            for (int i = 0; i < all_objects.Length; i++)
            {
                // Получить очередной объект.
                current = (GameObject) all_objects[i];

                // Пропустить объекты, помеченные как NotEditable или HideAndDontSave.
                if (current.hideFlags != HideFlags.NotEditable && current.hideFlags != HideFlags.HideAndDontSave)
                    yield return current;
            }
        }
    }
    ///
    /// Возвращает все компоненты Transform в сцене.

    public static IEnumerable<Transform> Transforms(bool include_inactive = true)
    {
        return Components<Transform>(include_inactive);
    }
    /// Возвращает множество корневых компонентов Transform в сцене.

    public static HashSet<Transform> Roots(bool include_inactive = true)
    {
        var transforms = new HashSet<Transform>();

        foreach (var transform in Components<Transform>(include_inactive))
        {
            if (transform.parent == null) transforms.Add(transform);
        }

        return transforms;
    }
    /// Возвращает игровые объекты с указанным именем.

    public static IEnumerable<GameObject> ByName(string name, bool include_inactive = true)
    {
        foreach (var obj in Objects(include_inactive))
            if (obj.name == name)
                yield return obj;
    }
    ///
    /// Возвращает игровые объекты с указанным тегом.

    public static IEnumerable<GameObject> ByTag(string tag, bool include_inactive = true)
    {
        foreach (var obj in Objects(include_inactive))
            if (obj.tag == tag)
                yield return obj;
    }
}
