// Stand-in for Mono.Android: Java.Lang, Java.IO, Org.Json and Android.Runtime, so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace Android.Runtime
{
    public interface IJavaObject : System.IDisposable { System.IntPtr Handle { get; } }
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2, DoNotRegister = 16 }
    [System.AttributeUsage(System.AttributeTargets.ReturnValue | System.AttributeTargets.Parameter | System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : System.Attribute { }
    public static class ResourceIdManager { public static void UpdateIdValues() { } }
}
namespace Java.Lang
{
    public interface ICharSequence : Android.Runtime.IJavaObject { }
    public class Object : Android.Runtime.IJavaObject
    {
        public Object() { }
        protected Object(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        /// <summary>
        /// Handle is always zero and Dispose does nothing here, since no Java object stands behind
        /// it; in Mono.Android they hold and release a JNI reference.
        /// </summary>
        public System.IntPtr Handle => System.IntPtr.Zero;
        public void Dispose() { }
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static explicit operator string(Object value) => value?.ToString();
    }
    public sealed class String : Object, ICharSequence
    {
        readonly string _value;
        public String(string value) { _value = value; }
        public override string ToString() => _value;
    }
}
namespace Java.IO
{
    public interface IFilenameFilter : Android.Runtime.IJavaObject { bool Accept(File dir, string name); }
    public class File : Java.Lang.Object
    {
        public File(string pathname) { AbsolutePath = System.IO.Path.GetFullPath(pathname); }
        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child)) { }
        public string AbsolutePath { get; }
        public bool Exists() => System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);
        public bool Mkdirs() { if (Exists()) return false; System.IO.Directory.CreateDirectory(AbsolutePath); return true; }
        public bool CreateNewFile() { if (Exists()) return false; System.IO.File.Create(AbsolutePath).Dispose(); return true; }
        public File[] ListFiles() => System.IO.Directory.Exists(AbsolutePath) ? System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.IO.Directory.GetFileSystemEntries(AbsolutePath), p => new File(p))) : null;
    }
}
