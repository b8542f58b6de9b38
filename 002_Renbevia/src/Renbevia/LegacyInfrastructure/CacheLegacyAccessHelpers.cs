using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CacheObjectSubstitute;

namespace Renbevia.LegacyInfrastructure
{
    /// <summary>
    /// Calls routines of the legacy server over the connection of the connected legacy context
    /// (<see cref="LegacyContext.Connected"/>) and reads their results.
    /// Result forms: pieces "ERC␖ERX␖piece2␖…" (␖ = \u0016; ERC 0 = success, ERX the error text),
    /// common results (<see cref="CacheContainerBase"/>) and raw values.
    /// </summary>
    public static class CacheLegacyAccessHelpers
    {
        private const char PieceDelimiter = '\u0016';

        private static readonly Regex LeadingNumber = new Regex(@"^\s*[+-]?\d+", RegexOptions.Compiled);

        /// <summary>
        /// Calls the routine "Package.Class.Method" and returns its result text.
        /// </summary>
        /// <exception cref="CacheLegacyCallException">There is no connection, it broke, or the server refused the call.</exception>
        public static string PerformCacheCall(string routineName, params object[] args)
        {
            var factory = LegacyContext.Connected?.CacheFactory as Factory;
            if (factory == null)
            {
                throw new CacheLegacyCallException("Der Aufruf " + routineName + " ist nicht möglich: es besteht keine Verbindung zum Datenbankserver.", null);
            }

            try
            {
                return factory.CallRoutine(routineName, args) ?? string.Empty;
            }
            catch (Exception exception) when (exception is InvalidOperationException || exception is IOException)
            {
                throw new CacheLegacyCallException("Der Aufruf " + routineName + " ist fehlgeschlagen: " + exception.Message, exception);
            }
        }

        public static Task<string> PerformCacheCallAsync(string routineName, params object[] args)
        {
            return Task.Run(() => PerformCacheCall(routineName, args));
        }

        /// <summary>
        /// For calls that must not wait for a transaction. The client library opens no transactions,
        /// so the call takes the same path as <see cref="PerformCacheCallAsync"/>.
        /// </summary>
        public static Task<string> PerformCacheCallTransactionlessAsync(string routineName, params object[] args)
        {
            return Task.Run(() => PerformCacheCall(routineName, args));
        }

        /// <summary>
        /// Calls a routine whose raw result is a truth value ("1" true, "0" false).
        /// </summary>
        public static bool PerformCacheBooleanCall(string routineName, params object[] args)
        {
            return GetNumericPiece(PerformCacheCall(routineName, args), PieceDelimiter, 0) != 0;
        }

        /// <summary>
        /// Calls a routine that answers a common result (error code, error text, return code and fields).
        /// </summary>
        public static CacheContainerBase PerformCacheCommonResultCall(string routineName, params object[] args)
        {
            return CacheContainerBase.Parse(routineName, PerformCacheCall(routineName, args));
        }

        public static Task<CacheContainerBase> PerformCacheCommonResultCallAsync(string routineName, params object[] args)
        {
            return Task.Run(() => PerformCacheCommonResultCall(routineName, args));
        }

        /// <summary>
        /// Throws <typeparamref name="TException"/> with the error text when the ERC of the result is not 0.
        /// </summary>
        public static void ThrowOnCacheException<TException>(string result)
            where TException : Exception
        {
            if (!IsErcZero(result))
            {
                throw (TException)Activator.CreateInstance(typeof(TException), GetErx(result));
            }
        }

        /// <summary>
        /// The pieces after ERC and ERX, e.g. "5" of "0␖␖5"; empty when there are none.
        /// </summary>
        public static string GetResultWithoutErrorInfo(string result)
        {
            return string.Join(PieceDelimiter.ToString(), GetPieces(result, PieceDelimiter, 2));
        }

        public static bool IsErcZero(string result)
        {
            return GetErc(result) == 0;
        }

        public static bool IsErcOne(string result)
        {
            return GetErc(result) == 1;
        }

        /// <summary>
        /// The error code: the number at the start of the first piece, 0 when there is none.
        /// </summary>
        public static int GetErc(string result)
        {
            return GetNumericPiece(result, PieceDelimiter, 0);
        }

        /// <summary>
        /// The error text: the second piece.
        /// </summary>
        public static string GetErx(string result)
        {
            return GetPiece(result, PieceDelimiter, 1);
        }

        /// <summary>
        /// The pieces of the text from the piece with the index <paramref name="startIndex"/> (counted from 0) on;
        /// no pieces for an empty text.
        /// </summary>
        public static List<string> GetPieces(string input, char delimiter = PieceDelimiter, int startIndex = 0)
        {
            if (string.IsNullOrEmpty(input))
            {
                return new List<string>();
            }

            return input.Split(delimiter).Skip(startIndex).ToList();
        }

        /// <summary>
        /// The piece with the index (counted from 0); empty when the text has fewer pieces.
        /// </summary>
        public static string GetPiece(string input, char delimiter, int index)
        {
            var pieces = (input ?? string.Empty).Split(delimiter);
            return index >= 0 && index < pieces.Length ? pieces[index] : string.Empty;
        }

        /// <summary>
        /// The number at the start of the piece as the server reads it ("12 Tage" is 12); 0 when it has none.
        /// </summary>
        public static int GetNumericPiece(string input, char delimiter, int index)
        {
            var match = LeadingNumber.Match(GetPiece(input, delimiter, index));
            return match.Success && int.TryParse(match.Value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var number)
                ? number
                : 0;
        }
    }
}
