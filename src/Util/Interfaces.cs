/*
 * Small contracts and markers used across the program: pooled-object reset, element and array
 * allocators, byte encryption, a five-level logger with matching flag levels, a coroutine wait
 * condition, and attributes that mark fields or properties.
 */
using System;

namespace Util
{
    public interface IPoolable
    {
        void UnInitialize();
    }

    public interface IAlloc<T>
    {
        T _Alloc();
        void _Free(T obj);
    }

    public interface IArrayAlloc<T>
    {
        T[] _Alloc(int size);
        void _Free(T[] buffer);
    }

    public interface IEncrypt
    {
        byte[] Encrypt(byte[] src);
        byte[] Decrypt(byte[] src);
    }

    public interface ILogger
    {
        void Debug(string msg, Exception e);
        void Info(string msg, Exception e);
        void Warn(string msg, Exception e);
        void Error(string msg, Exception e);
        void Fatal(string msg, Exception e);
    }

    /// <summary>
    /// One bit per level; All holds every bit.
    /// </summary>
    [Flags]
    public enum LogLevel
    {
        /// <summary>
        /// Each level is its own bit so levels combine, e.g. Warn | Error is 12 and All is 31.
        /// </summary>
        Debug = 1,
        Info = 2,
        Warn = 4,
        Error = 8,
        Fatal = 16,
        All = Debug | Info | Warn | Error | Fatal,
    }

    /// <summary>
    /// A coroutine yielding this stays on it until done is true.
    /// </summary>
    public interface IYieldInstruction
    {
        bool done { get; }
    }

    /// <summary>
    /// These attributes carry no data; only whether a field or property has one matters, and
    /// AttributeUsage rejects them on other targets.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ExcelX2Attribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ColumnAttribute : Attribute { }
}
