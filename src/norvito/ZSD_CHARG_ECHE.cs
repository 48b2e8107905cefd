/*
 * Plain data holders for SAP-derived rows: one has nullable numeric, date and text fields plus a
 * one-line formatter, and the other holds all its fields as strings.
 */
using System;
using System.Linq.Expressions;

namespace norvito
{
    public class ZSD_CHARG_ECHE
    {
        public int? DocumentVente { get; set; }
        public string CommandeAchat { get; set; }
        public string CodeArticle { get; set; }
        public int? Poste { get; set; }
        public DateTime? Date { get; set; }
        public double? Quantite { get; set; }
        public string Origine { get; set; }

        /// <summary>
        /// Joins the fields with " | ". Null values print as empty text, and Date prints as
        /// dd/MM/yyyy.
        /// </summary>
        public string toString() => $"{DocumentVente} | {CommandeAchat} | {CodeArticle} | {Poste} | {Date:dd/MM/yyyy} | {Quantite} | {Origine}";
    }

    public class Zvent4Entry
    {
        public string DocumentVente { get; set; }
        public string Source { get; set; }
        public string Commande { get; set; }
        public string Poste { get; set; }
        public string ArticleClient { get; set; }
        public string Article { get; set; }
    }
}
