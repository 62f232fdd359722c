/*
 * Wraps two entry points of a native exchange-file library: one builds an exchange file from a
 * file list, the other extracts one into a directory, each keyed by a product signature. Each
 * wrapper turns the native integer into a bool and, on failure, leaves a French message in
 * ErrMess.
 */
using System;
using System.Runtime.InteropServices;

namespace ExtractDatim
{
    public class DllSecur
    {
        /// <summary>
        /// Only written on failure and never reset, so after a success it still holds the previous
        /// message.
        /// </summary>
        public string ErrMess = "";
        [DllImport("echsecur.dll", EntryPoint = "creer_ficsec", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 creer_ficsec(string sSigProduit, string sFicEch, string sLstFic);
        [DllImport("echsecur.dll", EntryPoint = "extract_ficsec", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 extract_ficsec(string sSigProduit, string sFicEch, string sRepExtract);


        public bool lance_dllCreer_ficsec(string sSigProduit, string sFicEch, string sLstFic)
        {
            int iRetour;
            // No exception is caught here, so a missing library propagates to the caller.
            iRetour = creer_ficsec(sSigProduit, sFicEch, sLstFic);
            if (iRetour != 0)
            {
                this.ErrMess = "Erreur lors de la création du fichier d'échange";
                return false;
            }
            return true;
        }


        public bool lance_dllExtract_ficsec(string sSigProduit, string sFicEch, string sRepExtract)
        {
            int iRetour;
            iRetour = extract_ficsec(sSigProduit, sFicEch, sRepExtract);
            if (iRetour == 0)
            {
                return true;
            }
            else
            {
                // Code 7 is the only return value with its own message (bad signature); every
                // other nonzero code gets the generic one.
                if (iRetour == 7)
                    this.ErrMess = "Signature du fichier d'échange incorrecte";
                else
                    this.ErrMess = "Erreur lors de la récupération du fichier d'échange";

                return false;
            }
        }
    }
}
