/*
 * Exercises Preferences against the real per-user registry. Every test starts from a key emptied
 * by RegistryScope, writes raw values or calls setters, and then builds a fresh Preferences to see
 * what loading reads back. Requests to handleExternalRequest are dictionaries with a cmd entry and
 * an optional prefs entry, built by Request. Values carry over between instances only through the
 * registry, so each reload shows what a setter stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxraVan;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test and disposes it afterwards, so each test gets its
    /// own RegistryScope and the key is put back even when an assertion fails.
    /// </summary>
    public class PreferencesTests : IDisposable
    {
        private readonly RegistryScope _registry = new RegistryScope();

        public void Dispose()
        {
            _registry.Dispose();
        }

        [Fact]
        public void SettingsLoadWithDefaultsAndReadBackWhatTheSettersWrote()
        {
            // With the key empty, these are the values the constructor falls back to.
            var preferences = new Preferences();
            Assert.True(preferences.PlaySounds && preferences.ShowNotifications && preferences.FlashTaskBar && preferences.UseWinHTTPProxy);
            Assert.False(preferences.DeveloperMode || preferences.DisableUpdates || preferences.AutoStartOnLogin || preferences.HasShownHiddenMessage);
            Assert.Equal("Default", preferences.SoundType);
            Assert.Equal("", preferences.CustomSoundName);
            Assert.Null(preferences.Region);
            Assert.Equal("", preferences.RegionURL);
            Assert.Equal(ZenreFenEnvironment.Production, preferences.RuntimeEnvironment);
            Assert.Equal(GeolocationPermission.Unknown, preferences.AllowGeolocation);

            preferences.PlaySounds = false;
            preferences.FlashTaskBar = false;
            preferences.HasShownHiddenMessage = true;
            preferences.SoundType = "Custom";
            preferences.CustomSoundName = "/media/chimes.wav";
            preferences.Region = "au";
            preferences.RegionURL = null;
            preferences.RuntimeEnvironmentAsInt = (int)ZenreFenEnvironment.Staging;
            preferences.UpdateEnvironment = ZenreFenEnvironment.DevBeta;
            preferences.AllowGeolocation = GeolocationPermission.Allowed;
            // Setters write through at once: the registry already holds PlaySounds as 0 before any
            // reload, and HasShownHiddenMessage is stored under the name HiddenMsgShown.
            Assert.Equal(0, _registry.Get("PlaySounds"));
            Assert.Equal(1, _registry.Get("HiddenMsgShown"));

            var reloaded = new Preferences();
            Assert.False(reloaded.PlaySounds || reloaded.FlashTaskBar);
            Assert.True(reloaded.HasShownHiddenMessage && reloaded.IsCustomSound);
            // CustomSoundDisplayName keeps only the file name of the custom path, and the
            // RegionURL that was set to null reads back as an empty string.
            Assert.Equal("chimes.wav", reloaded.CustomSoundDisplayName);
            Assert.Equal("au", reloaded.Region);
            Assert.Equal("", reloaded.RegionURL);
            Assert.Equal(ZenreFenEnvironment.Staging, reloaded.RuntimeEnvironment);
            Assert.Equal((int)ZenreFenEnvironment.DevBeta, reloaded.UpdateEnvironmentAsInt);
            Assert.Equal(GeolocationPermission.Allowed, reloaded.AllowGeolocation);

            // A raw stored 2 reads as false, so the flag is not taken as true for every nonzero
            // value.
            _registry.Set("ShowNotifications", 2);
            Assert.False(new Preferences().ShowNotifications);
        }

        [Fact]
        public void GetSoundListGivesTheSoundsInOrderWithTheCustomLabel()
        {
            var preferences = new Preferences();
            preferences.CustomSoundName = "/media/chimes.wav";

            var sounds = (List<Dictionary<string, string>>)preferences.handleExternalRequest(Request("getSoundList"));

            // The values come in a fixed order with Custom last. The Beep label equals its value,
            // and the Custom label appends the display name after " - ".
            Assert.Equal(new[] { "Default", "Asterisk", "Beep", "Exclamation", "Hand", "Question", "Custom" }, sounds.Select(s => s["value"]));
            Assert.Equal("Beep", sounds[2]["label"]);
            Assert.Equal("Custom - chimes.wav", sounds[6]["label"]);
        }

        [Fact]
        public void GetPreferencesAnswersKnownKeysOnlyAndAlwaysChecksForUpdates()
        {
            // DisableUpdates is stored as 1, yet notification_checkForUpdates still answers true.
            // The unknown key is dropped, which leaves four entries, and geolocation reports false
            // while it is Unknown.
            _registry.Set("DisableUpdates", 1);
            _registry.Set("DownloadDirectory", "/downloads");
            var preferences = new Preferences();

            var reply = (Dictionary<string, object>)preferences.handleExternalRequest(Request("getPreferences", new object[] { "notification_playSound", "notification_checkForUpdates", "download_directory", "permission_geolocation", "unknown" }));

            Assert.Equal(4, reply.Count);
            Assert.Equal(true, reply["notification_playSound"]);
            Assert.Equal(true, reply["notification_checkForUpdates"]);
            Assert.Equal("/downloads", reply["download_directory"]);
            Assert.Equal(false, reply["permission_geolocation"]);
        }

        [Fact]
        public void SetPreferencesGoesThroughTheSetters()
        {
            var preferences = new Preferences();
            var prefs = new Dictionary<string, object>
            {
                { "notification_playSound", false },
                { "notification_flashTaskbar", false },
                { "notification_soundName", "Hand" },
                { "notification_showToast", false },
                { "notification_checkForUpdates", false },
                { "permission_geolocation", false },
                { "download_directory", "/downloads" },
            };

            // setPreferences returns null and passes each key through its setter:
            // notification_showToast ends up in ShowNotifications, notification_soundName in
            // SoundType, and a false geolocation becomes Forbidden.
            Assert.Null(preferences.handleExternalRequest(Request("setPreferences", prefs)));

            var reloaded = new Preferences();
            Assert.False(reloaded.PlaySounds || reloaded.FlashTaskBar || reloaded.ShowNotifications);
            Assert.Equal("Hand", reloaded.SoundType);
            Assert.Equal(GeolocationPermission.Forbidden, reloaded.AllowGeolocation);
            Assert.Equal("/downloads", reloaded.DownloadDirectory);
        }

        [Fact]
        public void AMessageWithoutCmdThrows()
        {
            // With no cmd key, looking up the command fails with KeyNotFoundException instead of
            // being ignored.
            Assert.Throws<KeyNotFoundException>(() => new Preferences().handleExternalRequest(new Dictionary<string, object>()));
        }

        [Fact]
        public void OnlyALoneGeolocationRequestWhileUnknownIsSpecial()
        {
            var preferences = new Preferences();
            var lone = Request("getPreferences", new object[] { "permission_geolocation" });

            // The request counts only when it is getPreferences, its prefs hold just
            // permission_geolocation, and the permission is Unknown; an extra key or another
            // command disqualifies it. The lone answer reports false for Unknown and Forbidden and
            // true for Allowed.
            Assert.True(preferences.isSpecialGeolocationOnlyRequestAndUnknown(lone));
            Assert.False(preferences.isSpecialGeolocationOnlyRequestAndUnknown(Request("getPreferences", new object[] { "permission_geolocation", "notification_playSound" })));
            Assert.False(preferences.isSpecialGeolocationOnlyRequestAndUnknown(Request("getSoundList")));
            Assert.Equal(false, ((IDictionary<string, object>)preferences.getGeolocationPermissionOnly())["permission_geolocation"]);

            preferences.AllowGeolocation = GeolocationPermission.Allowed;
            Assert.False(preferences.isSpecialGeolocationOnlyRequestAndUnknown(lone));
            Assert.Equal(true, ((IDictionary<string, object>)preferences.getGeolocationPermissionOnly())["permission_geolocation"]);
            preferences.AllowGeolocation = GeolocationPermission.Forbidden;
            Assert.Equal(false, ((IDictionary<string, object>)preferences.getGeolocationPermissionOnly())["permission_geolocation"]);
        }

        /// <summary>
        /// The rows trace the URL precedence. A DevURL wins under LocalDev. A RegionURL is used in
        /// Production but ignored in Staging and in LocalDev. The au region changes the Production
        /// host but not the Test one. global behaves like no region, and an undefined environment
        /// value such as 42 falls back to the Production URL.
        /// </summary>
        [Theory]
        [InlineData(ZenreFenEnvironment.Production, null, null, null, "https://apps.prodhost.example/directory")]
        [InlineData(ZenreFenEnvironment.DevBeta, null, null, null, "https://apps.devhost.example/directory-beta")]
        [InlineData(ZenreFenEnvironment.Test, "au", null, null, "https://apps.testhost.example/directory")]
        [InlineData(ZenreFenEnvironment.Production, "au", null, null, "https://apps.prodhost.au.example/directory")]
        [InlineData(ZenreFenEnvironment.Production, "global", null, null, "https://apps.prodhost.example/directory")]
        [InlineData(ZenreFenEnvironment.Production, "eu", "https://eu.example/directory", null, "https://eu.example/directory")]
        [InlineData(ZenreFenEnvironment.Staging, "eu", "https://eu.example/directory", null, "https://apps.staginghost.example/directory")]
        [InlineData(ZenreFenEnvironment.LocalDev, null, "https://eu.example/directory", null, "https://localhost:4300/dca")]
        [InlineData(ZenreFenEnvironment.LocalStaging, null, null, null, "https://localhost:4300/sca")]
        [InlineData(ZenreFenEnvironment.LocalDev, null, null, "https://dev.example/", "https://dev.example/")]
        [InlineData((ZenreFenEnvironment)42, null, null, null, "https://apps.prodhost.example/directory")]
        public void GetInitialURLFollowsItsPrecedence(ZenreFenEnvironment environment, string region, string regionURL, string devURL, string expected)
        {
            // The raw values must be in the registry before Preferences is built, because loading
            // reads them then; a null parameter leaves that value absent.
            _registry.Set("RuntimeEnvironment", (int)environment);
            if (region != null) _registry.Set("Region", region);
            if (regionURL != null) _registry.Set("RegionURL", regionURL);
            if (devURL != null) _registry.Set("DevURL", devURL);

            Assert.Equal(expected, new Preferences().GetInitialURL());
        }

        [Fact]
        public void AnUnknownRegionWithoutURLIsClearedAndPersisted()
        {
            _registry.Set("Region", "eu");
            var preferences = new Preferences();

            // The region eu, with no RegionURL here, gives the Production URL, and the call writes
            // the region back as an empty string, so the clearing persists.
            Assert.Equal("https://apps.prodhost.example/directory", preferences.GetInitialURL());
            Assert.Equal("", _registry.Get("Region"));
        }

        [Fact]
        public void GetAppcastURLUsesTheUpdateEnvironment()
        {
            _registry.Set("UpdateEnvironment", (int)ZenreFenEnvironment.Test);
            _registry.Set("RuntimeEnvironment", (int)ZenreFenEnvironment.Dev);

            // The appcast URL follows UpdateEnvironment, set to Test, and ignores
            // RuntimeEnvironment, set to Dev.
            Assert.Equal("https://apps.testhost.example/directory-windows/appcast.xml", new Preferences().GetAppcastURL());
        }

        [Fact]
        public void DeveloperModePersistsAfterItsBroadcast()
        {
            // The setter on a throwaway instance must already have stored 1 by the time it
            // returns, and a second instance then reads it as true.
            new Preferences().DeveloperMode = true;

            Assert.Equal(1, _registry.Get("DeveloperMode"));
            Assert.True(new Preferences().DeveloperMode);
        }

        /// <summary>
        /// prefs is added only when it is non-null, so commands like getSoundList are sent with no
        /// prefs key at all.
        /// </summary>
        private static Dictionary<string, object> Request(string cmd, object prefs = null)
        {
            var msg = new Dictionary<string, object> { { "cmd", cmd } };
            if (prefs != null) msg["prefs"] = prefs;
            return msg;
        }
    }
}
