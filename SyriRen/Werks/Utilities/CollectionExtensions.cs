/*
 * Builds a one-line diagnostic text from any non-generic list, labelling each item with its index.
 */
using System.Collections;
using System.Text;

namespace SyriRen.Werks.Utilities
{
    public static class CollectionExtensions
    {
        public static string DumpToString(this IList items)
        {
            // A null list yields a placeholder instead of throwing. An empty list yields just
            // "Dump list: ".
            if (items == null)
                return "<empty list>"; 

            StringBuilder sb = new StringBuilder(300);
            sb.Append("Dump list: ");

            for (int i = 0; i < items.Count; i++)
            {
                object obj = items[i];
                
                // Example: for {"a", null} the output is "Dump list: 0:a, 1:'null'". The first
                // item gets no leading separator.
                if (i>0)
                    sb.AppendFormat(", {0}:", i.ToString());
                else
                    sb.AppendFormat("0:", i.ToString());

                if (obj == null)
                    sb.Append("'null'");
                else
                    sb.Append(obj.ToString());
            }

            return  sb.ToString();
        }
    }
}
