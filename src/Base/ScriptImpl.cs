using System;
using System.IO;

namespace Base
{
    /// <summary>
    /// Base of a script backend; scripts are read from Utility.AppDataScriptUrl.
    /// </summary>
    public class ScriptImpl
    {
        public virtual void Init(Action onCompleted)
        {
            if (onCompleted != null)
            {
                onCompleted();
            }
        }

        /// <summary>
        /// The file's bytes, or null when there is no such file.
        /// </summary>
        protected byte[] ReadScriptFile(string fileName)
        {
            string path = Utility.AppDataScriptUrl + fileName;
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public virtual void DoFile(string fileName)
        {
        }

        public virtual T GetFunction<T>(string functionName)
        {
            return default(T);
        }

        public virtual void CallFunction(string functionName, params object[] args)
        {
        }

        public virtual void CallTableFunction(string tableName, string functionName, params object[] args)
        {
        }

        public virtual object GetProperty(string tableName, string propertyName)
        {
            return null;
        }

        public virtual void SetProperty(string tableName, string propertyName, object value)
        {
        }
    }
}
