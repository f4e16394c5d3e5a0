using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Interfaces.Billing.Services;
using LannoTix.Core.Library;
using LannoTix.Core.Models.Billing;
using LannoTix.Core.Models.Billing.FSVData.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;
using LannoTix.Core.Models.Billing.FSVData.Physicians;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using LannoTix.Core.Models.Billing.USB;
using Mobile.Core.Helpers;

namespace LannoTix.Core.Services.Billing
{
    /// <summary>
    /// Lecture des cartes CPS et Vitale et formatage des factures par la bibliothèque des Services
    /// SESAM-Vitale (ssvw64). Le répertoire de son sesam.ini est donné par le réglage
    /// SESAM_VITALE_INI (le dossier de l'application sinon).
    /// </summary>
    internal class VitaleService : IVitaleService
    {
        /// <summary>
        /// Facture à créer, mode de sécurisation et type de flux passés à SSV_FormaterFactures :
        /// une FSE sécurisée par la carte Vitale, pour la télétransmission.
        /// </summary>
        private const char FactureFse = 'F';
        private const char ModeSecuriseVitale = 'S';
        private const char FluxTeletransmission = 'T';

        private bool _isLoaded;

        public ErrorCode ErrorCode { get; private set; }

        public bool IsFakeCps { get; private set; }

        public string LastMessage { get; private set; }

        public event EventHandler<string> MessageEvent;

        public bool Load()
        {
            var sesamIni = Environment.GetEnvironmentVariable("SESAM_VITALE_INI") ?? AppContext.BaseDirectory;
            _isLoaded = Check(VitaleSSVInterop.InitLIB2(sesamIni));
            return _isLoaded;
        }

        public unsafe bool TryReadPSCard(string codePorteur, string nomRessourceLecteur, out InfoPS infoPS)
        {
            infoPS = null;
            if (!_isLoaded && !Load())
                return false;

            void* sortie = null;
            ulong taille = 0;
            // The CPS is read in the reader named: it is both the PS resource and the reader.
            if (!Check(VitaleSSVInterop.LireCartePS(nomRessourceLecteur, nomRessourceLecteur, codePorteur, &sortie, &taille)))
                return false;

            infoPS = FSVConverter.DeserializeAndFreeMemory<InfoPS>(&sortie, (int)taille);
            IsFakeCps = infoPS.TitulairePS?.CategorieCarte == CategorieCarte.T
                        || infoPS.SituationsPS?.Any(x => x.IsCarteFournisseur()) == true;
            return true;
        }

        /// <summary>
        /// Reads the Vitale card in the Vitale reader, with the CPS of the CPS reader (the monitor's
        /// readers).
        /// </summary>
        public unsafe bool TryReadVitaleCard(string codePorteur, DateTime dateConsultation, out VitaleCard vitaleCard)
        {
            vitaleCard = null;
            if (!_isLoaded && !Load())
                return false;

            var readers = MobileUnity.Resolve<IUsbMonitor>().CardReaderInfos;
            var cps = readers.FirstOrDefault(x => x.CardType == CardType.CPS)?.DeviceName;
            var vitale = readers.FirstOrDefault(x => x.CardType == CardType.Vitale)?.DeviceName;

            void* sortie = null;
            ulong taille = 0;
            if (!Check(VitaleSSVInterop.LireDroitsVitale(cps, vitale, codePorteur, dateConsultation.ToString("yyyyMMdd"), &sortie, &taille)))
                return false;

            vitaleCard = FSVConverter.DeserializeAndFreeMemory<VitaleCard>(&sortie, (int)taille);
            return true;
        }

        public unsafe bool TryFormatFacture(EntreeFormaterFacture formatInModel, out SortieFormaterFacture formatOutModel)
        {
            formatOutModel = null;
            if (!_isLoaded && !Load())
                return false;

            var entree = FSVConverter.Serialize(formatInModel, out var groups);
            void* zoneEntree = null;
            if (!Check(VitaleSSVInterop.AllouerZoneMem(&zoneEntree, entree.Length)))
                return false;

            ushort rc;
            void* sortie = null;
            ulong taille = 0;
            try
            {
                Marshal.Copy(entree, 0, (IntPtr)zoneEntree, entree.Length);
                rc = VitaleSSVInterop.FormaterFactures(FactureFse, ModeSecuriseVitale, FluxTeletransmission, zoneEntree, entree.Length, &sortie, &taille);
            }
            finally
            {
                VitaleSSVInterop.LibererZoneMem(zoneEntree);
            }

            if (!Check(rc))
            {
                // The error's index names a field (over all the groups) or a group of the input.
                var fields = groups.SelectMany(x => x.Properties ?? []).ToList();
                var index = ErrorCode.Index;
                if ((rc is >= 0x9000 and <= 0x9FFF or >= 0xC300 and <= 0xCFFF) && index >= 1 && index <= fields.Count)
                    ErrorCode.Details = fields[index - 1];
                else if ((rc is > 0xA000 and <= 0xAFFF or > 0xF900 and <= 0xFAFF) && index >= 1 && index <= groups.Count)
                    ErrorCode.Details = $"Groupe {groups[index - 1].Id}";
                return false;
            }

            formatOutModel = FSVConverter.DeserializeAndFreeMemory<SortieFormaterFacture>(&sortie, (int)taille);
            return true;
        }

        public bool GetVitaleSerialNumber(string resource, out string serialNumber)
        {
            serialNumber = null;
            if (!_isLoaded && !Load())
                return false;

            var buffer = new byte[64];
            unsafe
            {
                fixed (byte* p = buffer)
                {
                    if (!Check(VitaleSSVInterop.LireNumSerieCarteVitale(resource, p)))
                        return false;
                }
            }

            var length = Array.IndexOf(buffer, (byte)0);
            serialNumber = Encoding.ASCII.GetString(buffer, 0, length < 0 ? buffer.Length : length);
            return true;
        }

        public bool IsVitaleCard(string resource) => GetVitaleSerialNumber(resource, out _);

        /// <summary>
        /// Keeps the library's answer: ErrorCode, and LastMessage sent to MessageEvent on failure.
        /// </summary>
        private bool Check(ushort rc)
        {
            ErrorCode = FSVErrorHelper.GetError(rc);
            if (rc == 0)
                return true;

            LastMessage = ErrorCode.Diagnostic;
            MessageEvent?.Invoke(this, LastMessage);
            return false;
        }
    }
}
