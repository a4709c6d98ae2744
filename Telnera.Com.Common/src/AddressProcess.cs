/*
 * Takes the province name from the start of an address by cutting a fixed-length prefix.
 */
using System;

namespace Telnera.Com.Common
{
    public class AddressProcess
    {
        public AddressProcess()
        {
        }

        public static string GetProvinceName(string str)
        {
            // Addresses starting with either listed name keep three characters and any other keeps
            // two, so input shorter than two characters throws.
            if (str.IndexOf("内蒙古") ==0 || str.IndexOf("黑龙江")==0)
                return str.Substring(0,3);
            else
                return str.Substring(0,2);
        }
    }
}
