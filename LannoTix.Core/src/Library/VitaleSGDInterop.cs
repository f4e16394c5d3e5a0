/*
 * Declares P/Invoke entry points into sgdw64.dll by their exported names. Each returns a ushort
 * status code, and most take a ushort session number.
 */
using System;
using System.Runtime.InteropServices;

namespace LannoTix.Core.Library
{
    internal class VitaleSGDInterop
    {
        [DllImport("sgdw64.dll", EntryPoint = "SGD_ReserverSession")]
        public static extern ushort ReserverSession(IntPtr size, ref ushort numSession);

        [DllImport("sgdw64.dll", EntryPoint = "SGD_RedimensionnerBuffer")]
        public static extern ushort RedimensionnerBuffer(ushort numSession, IntPtr newSize);

        [DllImport("sgdw64.dll", EntryPoint = "SGD_LibererSession")]
        public static extern ushort LibererSession(ushort numSession);

        [DllImport("sgdw64.dll", EntryPoint = "SGD_InitTrace")]
        public static extern ushort InitTrace(string nomFichier, string modeOuverture, ushort module, char niveau);

        [DllImport("sgdw64.dll", EntryPoint = "SGD_AjouterGroupe")]
        public static extern ushort AjouterGroupe(ushort numSession, ushort idGroupe);

        [DllImport("sgdw64.dll", EntryPoint = "SGD_AjouterChamp")]
        public static extern ushort AjouterChamp(ushort numSession, ref char valeurChamp);
    }
}
