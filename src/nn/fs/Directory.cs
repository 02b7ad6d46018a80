/*
 * Exposes native directory operations from the NintendoSDKPlugin library as static extern methods
 * that use the C calling convention. Open fills a DirectoryHandle, which GetEntryCount, Read and
 * Close then take, while the other calls work on path strings. Every method except Close returns a
 * Result, and output values come back through ref parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace nn.fs
{
	public static class Directory
	{
		public const int EntryNameLengthMax = 768;

		/// <summary>
		/// [Out] makes the marshaller copy the entries written natively back into the caller's
		/// entryBuffer array, with entryBufferCount passed alongside as a separate value.
		/// </summary>
		[DllImport("NintendoSDKPlugin", CallingConvention = CallingConvention.Cdecl, EntryPoint = "nn_fs_ReadDirectory")]
		public static extern Result Read(ref Int64 outValue, [Out] DirectoryEntry[] entryBuffer, DirectoryHandle handle, Int64 entryBufferCount);

		[DllImport("NintendoSDKPlugin", CallingConvention = CallingConvention.Cdecl, EntryPoint = "nn_fs_GetDirectoryEntryCount")]
		public static extern Result GetEntryCount(ref Int64 outValue, DirectoryHandle handle);

		[DllImport("NintendoSDKPlugin", CallingConvention = CallingConvention.Cdecl, EntryPoint = "nn_fs_CloseDirectory")]
		public static extern void Close(DirectoryHandle handle);

		[DllImport("NintendoSDKPlugin", CallingConvention = CallingConvention.Cdecl, EntryPoint = "nn_fs_CreateDirectory")]
		public static extern Result Create(string path);

		[DllImport("NintendoSDKPlugin", CallingConvention = CallingConvention.Cdecl, EntryPoint = "nn_fs_DeleteDirectory")]
		public static extern Result Delete(string path);

		[DllImport("NintendoSDKPlugin", CallingConvention = CallingConvention.Cdecl, EntryPoint = "nn_fs_DeleteDirectoryRecursively")]
		public static extern Result DeleteRecursively(string path);

		[DllImport("NintendoSDKPlugin", CallingConvention = CallingConvention.Cdecl, EntryPoint = "nn_fs_RenameDirectory")]
		public static extern Result Rename(string currentPath, string newPath);

		[DllImport("NintendoSDKPlugin", CallingConvention = CallingConvention.Cdecl, EntryPoint = "nn_fs_OpenDirectory")]
		public static extern Result Open(ref DirectoryHandle outValue, string path, OpenDirectoryMode mode);
	}
}
