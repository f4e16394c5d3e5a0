/*
 * Declares P/Invoke entry points into ssvw64.dll, each returning a ushort status code. Strings use
 * the default ANSI marshaling, and callers of the pointer-based methods need an unsafe context.
 */
using System.Runtime.InteropServices;

namespace LannoTix.Core.Library
{
    internal class VitaleSSVInterop
    {
        [DllImport("ssvw64.dll", EntryPoint = "SSV_LireCartePS")]
        public static extern unsafe ushort LireCartePS(string nomRessourcePS, string nomRessourceLecteur, string codePorteurPS, void** zDonneesSortie, void* tailleDonneesSortie);

        [DllImport("ssvw64.dll", EntryPoint = "SSV_LireDroitsVitale")]
        public static extern unsafe ushort LireDroitsVitale(string nomRessourcePS, string nomRessourceLecteur, string codePorteurPS, string dateConsultation, void** zDonneesSortie, void* tailleDonneesSortie);

        [DllImport("ssvw64.dll", EntryPoint = "SSV_FormaterFactures")]
        public static extern unsafe ushort FormaterFactures(char factureType, char modeSecur, char typeFlux, void* zDonneesEntree, int size, void** zDonneesSortie, void* tailleDonneesSortie);

        [DllImport("ssvw64.dll", EntryPoint = "SSV_InitLIB2")]
        public static extern ushort InitLIB2(string pcRepSesamIni);

        [DllImport("ssvw64.dll", EntryPoint = "SSV_AllouerZoneMem")]
        public static extern unsafe ushort AllouerZoneMem(void** ZDonneesEntree, int size);

        [DllImport("ssvw64.dll", EntryPoint = "SSV_LibererZoneMem")]
        public static extern unsafe ushort LibererZoneMem(void* ZDonneesEntree);

        [DllImport("ssvw64.dll", EntryPoint = "SSV_InitTrace")]
        public static extern ushort InitTrace(string nomFichier, string modeOuverture, short module, char niveau);

        [DllImport("ssvw64.dll", EntryPoint = "SSV_TermLIB")]
        public static extern ushort TermLIB();

        [DllImport("ssvw64.dll", EntryPoint = "SSV_LireNumSerieCarteVitale")]
        public static extern unsafe ushort LireNumSerieCarteVitale(string pcNomRessource, void* numeroSerie);
    }
}
