/*
 * Extension helpers for byte buffers: slicing arrays, writing and reading unsigned integers as
 * big-endian bytes, turning strings into one byte per char and back, and joining arrays. Writers
 * reverse BitConverter's output on little-endian hosts, and readers reverse the sliced bytes
 * before converting. Both sides therefore agree on most-significant-byte-first order whatever the
 * host.
 */
using UnityEngine;
using System;
using System.Text;
namespace ByteArrayExtensionMethods
{
    public static class ExtensionMethods 
    {
        /// <summary>
        /// Takes everything from index to the end. An index equal to Length gives an empty array,
        /// and a larger index makes a negative length, which throws.
        /// </summary>
        public static T[] SubArray<T>(this T[] array, int index)
        {
            int length = array.Length - index;
            return SubArray<T>(array, index, length);
        }

        public static T[] SubArray<T>(this T[] array, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(array, index, result, 0, length);
            return result;
        }

        public static byte[] GetByteArray(this ushort val)
        {
            byte[] result = BitConverter.GetBytes(val);
            
            // Example: 0x1234 comes out of GetBytes as 0x34, 0x12 on a little-endian host and is
            // returned as 0x12, 0x34.
            if (BitConverter.IsLittleEndian == true)
            {
                Array.Reverse(result);
            }

            return result;
        }

        public static byte[] GetByteArray(this uint val)
        {
            byte[] result = BitConverter.GetBytes(val);
            
            if (BitConverter.IsLittleEndian == true)
            {
                Array.Reverse(result);
            }

            return result;
        }

        public static byte[] GetByteArray(this ulong val)
        {
            byte[] result = BitConverter.GetBytes(val);
            
            if (BitConverter.IsLittleEndian == true)
            {
                Array.Reverse(result);
            }

            return result;
        }

        /// <summary>
        /// Keeps only the low eight bits of each char, so 'A' becomes 65 and chars above 255 lose
        /// their high byte.
        /// </summary>
        public static byte[] GetByteArray(this string str)
        {
            byte[] result = new byte[str.Length];
            char[] chars = str.ToCharArray();
            for (int i = 0; i < str.Length; i++)
            {
                result[i] = (byte)chars[i];
            }
            return result;
        }

        public static string GetString(this byte[] array)
        {
            // Because result starts null, a null or empty array yields null rather than an empty
            // string. Each byte becomes the char with the same code.
            string result = null;
            if (array != null)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    result += (char)array[i];
                }
            }
            return result;
        }

        public static ushort GetUInt16(this byte[] array)
        {
            return array.GetUInt16(0);
        }

        public static uint GetUInt32(this byte[] array)
        {
            return array.GetUInt32(0);
        }

        public static ulong GetUInt64(this byte[] array)
        {
            return array.GetUInt64(0);
        }
        
        public static ushort GetUInt16(this byte[] array, int index)
        {
            byte[] subarray = new byte[2];
            // SubArray returns a fresh copy, so the reverse never touches the caller's array.
            // Example: 0x12, 0x34 at index 0 reads as 0x1234, which is 4660.
            subarray = array.SubArray<byte>(index, 2);
            if (BitConverter.IsLittleEndian == true) { Array.Reverse(subarray); }
            return BitConverter.ToUInt16(subarray, 0);
        }

        public static uint GetUInt32(this byte[] array, int index)
        {
            byte[] subarray = new byte[4];
            subarray = array.SubArray<byte>(index, 4);
            if (BitConverter.IsLittleEndian == true) { Array.Reverse(subarray); }
            return BitConverter.ToUInt32(subarray, 0);
        }
        

        public static ulong GetUInt64(this byte[] array, int index)
        {
            byte[] subarray = new byte[8];
            subarray = array.SubArray<byte>(index, 8);
            if (BitConverter.IsLittleEndian == true) { Array.Reverse(subarray); }
            return BitConverter.ToUInt64(subarray, 0);
        }

        public static byte[] Concat(this byte[] arr1, byte[] arr2)
        {
            // Neither input is changed; the result holds arr1 followed by arr2.
            byte[] result = new byte[arr1.Length + arr2.Length];

            for (int i = 0; i < arr1.Length; i++)
            {
                result[i] = arr1[i];
            }
        
            for (int i = 0; i < arr2.Length; i++)
            {
                result[i + arr1.Length] = arr2[i];
            }

            return result;
        }
        
        /// <summary>
        /// Concatenate a jagged array of bytes into a single array of bytes
        /// </summary>
        public static byte[] CombineJagged(this byte[][] arrays)
        {
            // The first pass sums the lengths to size the result; a null inner array throws here.
            int finalLength = 0;
            for(int i = 0; i < arrays.Length; i++)
            {
                finalLength += arrays[i].Length;
            }
            byte[] result = new byte[finalLength];
            // The counter is reused as the write offset. For {1,2} and {3} it is 0 then 2, giving
            // {1,2,3}.
            finalLength = 0;
            for(int i = 0; i < arrays.Length; i++)
            {
                for(int j = 0; j < arrays[i].Length; j++)
                {
                    result[j + finalLength] = arrays[i][j];
                }
                finalLength += arrays[i].Length;
            }
            return result;  
        }

    }
}
