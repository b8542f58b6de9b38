using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using HybridShell;
using Microsoft.CSharp.RuntimeBinder;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;
using Xunit;

namespace Renbevia.Tests.Legacy
{
    /// <summary>
    /// Legacy routine results read the way the shell's callers read them, and the licence and
    /// install-code routines' refusals.
    /// </summary>
    [Collection(LegacyServerCollection.Name)]
    public class LegacyCallTests
    {
        private const char Delimiter = '\u0016';

        private readonly LegacyServerFixture server;

        public LegacyCallTests(LegacyServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void GlobalMandatorInfoPiecesCountFromTheErrorCode()
        {
            // As GlobalMandatorService.ChangeGlobalMandatorInternal reads it.
            string info = CacheLegacyAccessHelpers.PerformCacheCall("SYS.START.RenbeviaStart.GetCurrentGlobalMandatorInfo", this.server.JId);

            Assert.True(CacheLegacyAccessHelpers.IsErcZero(info));
            Assert.Equal("10001", CacheLegacyAccessHelpers.GetPiece(info, Delimiter, 2));
            Assert.Equal("1", CacheLegacyAccessHelpers.GetPiece(info, Delimiter, 7));
            Assert.Equal(5, CacheLegacyAccessHelpers.GetNumericPiece(info, Delimiter, 11));
        }

        [Theory]
        [InlineData(10001L, 0, "928,00 EUR S K4711")]
        [InlineData(10002L, -1, "")]
        public void VoucherSumIsReadAfterTheErrorInfo(long mandator, int expectedErc, string expectedPieces)
        {
            // As GlobalMandatorViewModel.UpdateGlobalMandatorInformationSumOfVoucher reads it.
            string result = CacheLegacyAccessHelpers.PerformCacheCallAsync("SYS.START.RenbeviaStart.GetAndUpdateSumOfVoucherTowardsAccountantOffice", this.server.JId, mandator).Result;

            Assert.Equal(expectedErc, CacheLegacyAccessHelpers.GetErc(result));
            Assert.Equal(expectedPieces, string.Join(" ", CacheLegacyAccessHelpers.GetPieces(CacheLegacyAccessHelpers.GetResultWithoutErrorInfo(result))));
        }

        [Fact]
        public async Task UnreadMessagesAreTheNumberAfterTheErrorInfo()
        {
            // As HybridShellMainViewModel.UpdateUnreadMessagesHint reads it.
            string result = await CacheLegacyAccessHelpers.PerformCacheCallTransactionlessAsync("Extras.Chat.GetNumberOfUnreadMessages", this.server.JId);
            CacheLegacyAccessHelpers.ThrowOnCacheException<CacheCallException>(result);

            Assert.Equal("1", CacheLegacyAccessHelpers.GetResultWithoutErrorInfo(result));
        }

        [Fact]
        public void ErrorResultThrowsTheCallersExceptionWithTheErrorText()
        {
            string result = CacheLegacyAccessHelpers.PerformCacheCall("Extras.Chat.GetNumberOfUnreadMessages", "0");

            var exception = Assert.Throws<CacheCallException>(() => CacheLegacyAccessHelpers.ThrowOnCacheException<CacheCallException>(result));
            Assert.Equal(CacheLegacyAccessHelpers.GetErx(result), exception.Message);
            Assert.NotEqual(string.Empty, exception.Message);
        }

        [Fact]
        public void CommonResultFieldsAreDynamicMembers()
        {
            // As ToolBoxViewModel.GetToolBoxId reads it: a missing field is a RuntimeBinderException.
            dynamic parameters = CacheLegacyAccessHelpers.PerformCacheCommonResultCall("SYS.START.RenbeviaStart.GetCacheLoginParameters", this.server.JId);

            Assert.Equal(0, ((CacheContainerBase)parameters).ErrorCode);
            Assert.IsType<string>(parameters.TOOLBOXID);
            Assert.Throws<RuntimeBinderException>(() => (string)parameters.NOSUCHFIELD);
        }

        [Fact]
        public void RefusedCallIsACacheLegacyCallException()
        {
            Assert.Throws<CacheLegacyCallException>(() => CacheLegacyAccessHelpers.PerformCacheCall("SYS.START.RenbeviaStart.NoSuchRoutine"));
        }

        [Fact]
        public async Task InstallCodeCheckAsksForACode()
        {
            // LoginViewModel.HandleInstallationCodeAsync opens the install code dialog on this return code.
            var result = await CacheLegacyAccessHelpers.PerformCacheCommonResultCallAsync("SYS.START.RenbeviaStart.ChkInstallCode");

            Assert.Equal(1000000003, result.ReturnCode);
        }

        [Fact]
        public async Task LicenceCheckRefuses()
        {
            // LoginViewModel.CheckLicenseIfRequired lets the login go on only for ErrorCode 0 or return code 1000000039.
            var result = await CacheLegacyAccessHelpers.PerformCacheCommonResultCallAsync("SYS.START.RenbeviaStart.CheckLicense", this.server.JId);

            Assert.NotEqual(0, result.ErrorCode);
            Assert.NotEqual(1000000039, result.ReturnCode);
        }

        [Fact]
        public void ProgramCheckRefusesTheTaxProgram()
        {
            // App.MustPreloadStotax preloads only when the first piece is 0.
            string result = CacheLegacyAccessHelpers.PerformCacheCall("SYS.START.RenbeviaStart.PrgChk", new object[] { this.server.JId, "ESBERB", string.Empty });

            Assert.NotEqual(0, CacheLegacyAccessHelpers.GetNumericPiece(result, Delimiter, 0));
        }
    }
}
