/*
 * Checks the licensing wrapper with no licence and with a key the backends refuse. It also checks
 * that the callback connector's delegates, called as native code would call them, store and load
 * values in the managed callbacks. Callbacks keeps values in a dictionary so the tests can read
 * what was stored.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

namespace lilNET.Tests
{
    public class LicensingTests
    {
        private class Settings : ILicenseLogicSettings { }

        private class Callbacks : ILicenseLogicCallbacks
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            public void StoreValue(string key, string val) { Values[key] = val; }
            /// <summary>
            /// A key with no stored value loads as "" rather than null.
            /// </summary>
            public string LoadValue(string key) { return Values.ContainsKey(key) ? Values[key] : ""; }
            public void LicenseChanged(ILicense oldLicense, ILicense newLicense) { }
        }

        private class CplSettings : CrossProductLicensingSettings
        {
            public override string GetProductId() { return "00000000-0000-0000-0000-000000000000"; }
        }

        [Fact]
        public void WithoutALicenceTheProductIsUnlicensedAndNoTrialIsAccepted()
        {
            using (var logic = new LicenseLogic(new Settings(), new Callbacks()))
            using (var cpl = new CrossProductLicensing(new CplSettings(), new CrossProductLicensingCallbacks()))
            {
                // With nothing stored, the licence is Unlicensed, not expired, and has an empty
                // wallet key.
                ILicense license = logic.GetCurrentLicense();
                Assert.Equal(LicenseTypeAlpha.Unlicensed, license.LicenseType);
                Assert.False(license.Expired);
                Assert.Equal("", license.WalletKey);
                Assert.Empty(logic.GetAvailableTrials());
                // While no trial is offered, both trial calls throw EC_LicenseNotUsable.
                Assert.Equal(LilException.EC_LicenseNotUsable, Assert.Throws<LilException>(() => logic.AcceptTrial("trial")).ErrorCode);
                Assert.Equal(LilException.EC_LicenseNotUsable, Assert.Throws<LilException>(() => logic.SwitchToTrial()).ErrorCode);
                // Cross-product licensing reports an empty list.
                Assert.Equal("[]", cpl.GetActiveLicenses().ToString());
            }
        }

        [Fact]
        public void ARefusedActivationThrowsItsCodeWithItsDescription()
        {
            using (var logic = new LicenseLogic(new Settings(), new Callbacks()))
            using (var cpl = new CrossProductLicensing(new CplSettings(), new CrossProductLicensingCallbacks()))
            {
                // An unknown wallet key throws EC_UnknownWalletKey with its description, both
                // through the licence logic and through InstallAndActivate, and the licence stays
                // Unlicensed afterwards.
                var refused = Assert.Throws<LilException>(() => logic.InsertActivationCode("ABCD-EFGH", "", "correlation", null));
                Assert.Equal(LilException.EC_UnknownWalletKey, refused.ErrorCode);
                Assert.Equal("Provided wallet key is not known by backends.", refused.ErrorCodeDescription);
                Assert.Equal(LilException.EC_UnknownWalletKey,
                    Assert.Throws<LilException>(() => cpl.InstallAndActivate("ABCD-EFGH", "correlation", "", "")).ErrorCode);
                Assert.Equal(LicenseTypeAlpha.Unlicensed, logic.GetCurrentLicense().LicenseType);
            }
        }

        [Fact]
        public unsafe void TheCallbacksHandedToNativeCodeStoreAndLoadValues()
        {
            var callbacks = new Callbacks();
            using (var connector = new LicenseLogicCallbackConnector(callbacks))
            {
                // The connector holds each delegate in a GCHandle, and Target returns the delegate
                // itself.
                var store = (StoreValueDelegate)connector.m_gchStoreValue.Target;
                var load = (LoadValueDelegate)connector.m_gchLoadValue.Target;
                // fixed pins both strings so the delegates receive stable char pointers.
                fixed (char* key = "state", val = "trial-used")
                {
                    Assert.True(store(key, val));
                    // load returns a native string, which the caller frees with FreeHGlobal.
                    char* loaded = load(key);
                    Assert.Equal("trial-used", new string(loaded));
                    Marshal.FreeHGlobal((IntPtr)loaded);
                }
                // The stored value must land in the managed dictionary.
                Assert.Equal("trial-used", callbacks.Values["state"]);
            }
        }
    }
}
