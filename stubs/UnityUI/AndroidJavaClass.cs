// Stands in for Unity's bridge to Android Java classes (UnityEngine.AndroidJavaClass), not rebuilt:
// there is no Android here, so calls reach nothing; they are only counted.
namespace UnityEngine
{
    public class AndroidJavaClass
    {
        public string ClassName { get; private set; }

        /// <summary>How many static calls were made through this object.</summary>
        public int CallCount { get; private set; }

        public AndroidJavaClass(string className)
        {
            ClassName = className;
        }

        /// <summary>Does nothing: no Java class is behind it.</summary>
        public void CallStatic(string methodName, params object[] args)
        {
            CallCount++;
        }

        /// <summary>Does nothing and returns default(T).</summary>
        public T CallStatic<T>(string methodName, params object[] args)
        {
            CallCount++;
            return default(T);
        }
    }
}
