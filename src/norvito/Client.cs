/*
 * Holds a client as three fixed strings plus a settable nullable CallEndDate, with equality and
 * hashing that use only Nom and NumeroCommandeAchat.
 */
using System;

namespace norvito
{
    public class Client
    {
        public string Nom { get; }
        public string NumeroCommandeAchat { get; }
        public string DocumentVente { get; }
        public DateTime? CallEndDate { get; set; }

        public Client(string nom, string numeroCommandeAchat, string documentVente)
        {
            Nom = nom;
            NumeroCommandeAchat = numeroCommandeAchat;
            DocumentVente = documentVente;
        }

        /// <summary>
        /// DocumentVente and CallEndDate are ignored, so two clients that differ only there are
        /// equal and collapse to one entry in a HashSet.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Client c &&
                   Nom == c.Nom &&
                   NumeroCommandeAchat == c.NumeroCommandeAchat;
        }

        /// <summary>
        /// This combines exactly the fields Equals compares, so equal clients always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Nom, NumeroCommandeAchat);
        }
    }
}
