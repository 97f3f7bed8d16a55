/*
 * Lazily builds one T per closed generic type on the first Inst access, with double-checked
 * locking on a shared lock so concurrent first calls create only one instance; Exist reports
 * creation without triggering it.
 */
using System;

namespace Dravinix
{
    public abstract class Singleton<T> where T: Singleton<T>, new()
    {
        private static T _instance;

        private static readonly object _lock = new Object();

        public static T Inst
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new T();
                        }
                    }
                }

                return _instance;
            }
        }
        
        public static bool Exist()
        {
            return _instance != null;
        }
        
        protected Singleton()
        {
        }
    }
}
