/*
 * Groups Add, Save and Clear operations for exceptions, with error.dat as the file name.
 */
using System;

namespace LannoTix.Core.Models
{
    public class ErrorStack
    {
        const string Filename = "error.dat";
        public void Add(Exception ex)
        {
        }

        public void Save()
        {
        }

        public void Clear()
        {
        }
    }
}
