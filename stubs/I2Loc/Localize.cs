// Stand-in for the I2 Localization add-on (I2.Loc), a plain stand-in: English terms read from Resources/I2Languages.txt beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        static Dictionary<string, string> terms;

        // "Term=Text" a line; blank lines and lines starting with # are skipped.
        static Dictionary<string, string> Terms()
        {
            if (terms != null) return terms;
            terms = new Dictionary<string, string>();
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.txt");
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.StartsWith("#")) terms[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return terms;
        }

        // Shows the term's text in the Text on this GameObject (the term itself when it is unknown).
        public void SetTerm(string term)
        {
            Text text = GetComponent<Text>();
            if (text != null) text.text = Terms().TryGetValue(term, out var s) ? s : term;
        }
    }
}
