using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace Qaction.Utils
{
    /// <summary>Base of ConstantsHolder; nothing calls a member of it.</summary>
    public class ConstU
    {
    }

    /// <summary>Base of TimeHelper; nothing calls a member of it.</summary>
    public class CzasU
    {
    }

    /// <summary>Enum helpers.</summary>
    public class EnumU
    {
        /// <summary>The caption of an enum value: its Description attribute where it has one, else its name.</summary>
        public static string Opis(Enum wartosc)
        {
            FieldInfo pole = wartosc.GetType().GetField(wartosc.ToString());
            var opis = pole == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(pole, typeof(DescriptionAttribute));
            return opis != null ? opis.Description : wartosc.ToString();
        }
    }

    /// <summary>Text as an SQL string literal.</summary>
    public static class StringUtils
    {
        public static string SqlLiteral(string tekst)
        {
            return "'" + (tekst ?? string.Empty).Replace("'", "''") + "'";
        }
    }

    /// <summary>
    /// The code's string cipher. No working decoder or encoder is written here (the project's rules
    /// forbid one), so both hand back the text they are given, unchanged.
    /// </summary>
    public static class SzyfrHaslaU
    {
        public static string OdKoduj(string tekst) { return tekst; }

        public static string ZaKoduj(string tekst) { return tekst; }
    }

    public static class MatmaU
    {
        /// <summary>A checksum of the bytes that fits in two hex digits (0 to 255).</summary>
        public static int Checksum(byte[] bajty)
        {
            int suma = 0;
            for (int i = 0; i < bajty.Length; i++)
                suma = (suma * 31 + bajty[i] * (i + 1)) % 256;
            return suma;
        }
    }

    /// <summary>The add, edit and copy icons; their art is missing, so each is a blank placeholder.</summary>
    public static class Icons
    {
        public static Icon Add() { return Pusta(); }

        public static Icon Edit() { return Pusta(); }

        public static Icon Copy() { return Pusta(); }

        private static Icon Pusta()
        {
            return Icon.FromHandle(new Bitmap(16, 16).GetHicon());
        }
    }
}
