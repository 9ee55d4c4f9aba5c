/*
 * Checks that settings saved through the plug-in read back the same, whether stored plain or
 * encrypted, and how they sit in the AppSettings table.
 */
using Torritix.DordeTor.Client.DomainModel;
using Xunit;

namespace Torritix.DordeTor.Client.Plugin.Notification.Tests
{
    public class AppSettingsTests
    {
        [Fact]
        public async Task SettingsComeBackWithAndWithoutEncryption()
        {
            using var started = new StartedPlugin();
            Assert.True(await started.Plugin.SaveAppSettingValueAsync(EAppSetting.Locale, "fr-FR", false));
            Assert.Equal("fr-FR", await started.Plugin.GetAppSettingsValueAsync(EAppSetting.Locale));
            Assert.Equal("fr-FR", started.Query("SELECT Value FROM AppSettings WHERE Key = 'Locale'").Single()[0]);

            Assert.True(await started.Plugin.SaveAppSettingValueAsync(EAppSetting.SALanguage, "secret language", true));
            Assert.Equal("secret language", await started.Plugin.GetAppSettingsValueAsync(EAppSetting.SALanguage));
            string[] stored = started.Query("SELECT Value, IsEncrypted FROM AppSettings WHERE Key = 'SALanguage'").Single();
            // An encrypted value is stored changed, with IsEncrypted set to "1", yet it reads back
            // as the original text.
            Assert.NotEqual("secret language", stored[0]);
            Assert.Equal("1", stored[1]);

            // The encryption flag goes with each save, so a plain save replaces the encrypted
            // value.
            Assert.True(await started.Plugin.SaveAppSettingValueAsync(EAppSetting.SALanguage, "plain again", false));
            Assert.Equal("plain again", await started.Plugin.GetAppSettingsValueAsync(EAppSetting.SALanguage));
        }

        [Fact]
        public async Task AnUnknownSettingIsEmpty()
        {
            using var started = new StartedPlugin();
            // QuietHourEndTime + 1000 is an enum value with no named member; the ?? accepts either
            // a null or an empty answer.
            Assert.Equal(string.Empty, await started.Plugin.GetAppSettingsValueAsync(EAppSetting.QuietHourEndTime + 1000) ?? string.Empty);
            Assert.Equal(string.Empty, await started.Plugin.GetAppSettingsValueAsync(EAppSetting.MissingNotifications) ?? string.Empty);
        }
    }
}
