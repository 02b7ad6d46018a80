/*
 * Declares a wrapper struct for a native directory handle pointer and an entry-kind enum.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.IO;
using System.Security.Cryptography;

namespace nn.fs
{
    public struct DirectoryHandle
    {
        public IntPtr handle;
    }

    public enum EntryType
    {
        Directory,
        File
    }
}
