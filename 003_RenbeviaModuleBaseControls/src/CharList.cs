/*
 * Wraps a char array so a designer or markup can set it as one value through CharListConverter.
 * Two lists count as equal when each holds every char of the other, so order and repeats are
 * ignored.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Renbevia.ModuleBase.Controls
{
    [TypeConverter(typeof(CharListConverter))]
    public class CharList
    {
        private char[] charsValue;

        public char[] Chars { get => charsValue; set => charsValue = value; }

        public CharList(char[] chars)
        {
            Chars = chars;
        }

        public override bool Equals(object charList)
        {
            if (!(charList is CharList))
                return false;
            
            var tempCharList = (CharList)charList;
            
            // Both directions are checked because one pass alone would let a list equal any
            // superset of itself; with two passes, {a,b} and {b,a,a} are equal but {a} and {a,b}
            // are not.
            foreach (char charValue in tempCharList.Chars)
            {
                if (!Chars.Contains(charValue))
                    return false;
            }
            
            foreach (char charValue in Chars)
            {
                if (!tempCharList.Chars.Contains(charValue))
                    return false;
            }

            return true;
        }
    }
}
