/*
 * Creates a single T with new() the first time Instance is read and returns that same object
 * afterwards.
 */
using UnityEngine;

namespace Hotfix
{
    public class CSingleton<T> where T : new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                }

                return _instance;
            }
        }
    }
}
