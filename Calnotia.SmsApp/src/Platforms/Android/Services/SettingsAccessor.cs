/*
 * Stores app settings as key/value pairs in one private Android SharedPreferences file named by
 * AppPreference, opening that file again on every call. Plain values go into typed slots. Secret
 * strings are passed through Crypto with PrefEncryptionKey and stored as strings. The TryReading
 * methods check that a key is present before calling the matching Read method, so a missing key
 * can be told apart from a stored default.
 */
using Android.Content;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Generic;
using System.Text;

namespace Calnotia.SmsApp.Platforms.Android.Services;

public class SettingsAccessor : ISettingsAccessor
{
    /// <summary>
    /// Nom du gestionnaire de préférences
    /// </summary>
    private const string AppPreference = "Xamarin.Android.Calnotia";

    /// <summary>
    /// Clé de chiffrement des infos dans le gestionnaire
    /// </summary>
    private const string PrefEncryptionKey = "PREF_ENCRYPTION_KEY_PLACEHOLDER";

    /// <summary>
    /// Inscription d'une information sous une clé dans le gestionnaire de préférences
    /// </summary>
    /// <param name="key">Clé</param>
    /// <param name="value">valeur associée</param>
    public void Add(string key, object value)
    {
        var editor = Platform.AppContext.GetSharedPreferences(AppPreference, FileCreationMode.Private)!.Edit();

        // Only string, int, bool, float and long values are written; a value of any other type, or
        // null, matches no case, and Commit then saves nothing for the key.
        switch (value)
        {
            case string:
                editor.PutString(key, value as string);
                break;
            case int:
                editor.PutInt(key, (int)value);
                break;
            case bool:
                editor.PutBoolean(key, (bool)value);
                break;
            case float:
                editor.PutFloat(key, (float)value);
                break;
            case long:
                editor.PutLong(key, (long)value);
                break;
        }

        // Commit writes synchronously before returning, so a read right after this call sees the
        // new value.
        editor.Commit();
    }

    /// <summary>
    /// Inscription d'une information encrypter sous une clé dans le gestionnaire de préférences
    /// </summary>
    /// <param name="key">Clé</param>
    /// <param name="value">valeur associée</param>
    public void AddEncrypted(string key, string value)
    {
        // The stored string is the Crypto.Encrypt output, so it must be read back with
        // ReadEncrypted and not ReadString.
        var crypt = Crypto.Encrypt(value, PrefEncryptionKey);

        var editor = Platform.AppContext.GetSharedPreferences(AppPreference, FileCreationMode.Private)!.Edit();
        editor.PutString(key, crypt);
        editor.Commit();
    }


    /// <summary>
    /// Récupération d'une information par sa clé
    /// </summary>
    /// <param name="key">Clé</param>
    /// <param name="result">Variable récupérant le valeur</param>
    /// <returns>Trouvé ou pas</returns>
    public bool TryReadingString(string key, out string result)
    {
        // A missing key makes this return false with result set to null.
        return TryReading(ReadString, key, null, out result);
    }

    public bool TryReadingBoolean(string key, out bool result)
    {
        return TryReading(ReadBoolean, key, false, out result);
    }

    public bool TryReadingInt(string key, out int result)
    {
        return TryReading(ReadInt, key, 0, out result);
    }

    public bool TryReadingEncrypted(string key, out string result)
    {
        return TryReading(ReadEncrypted, key, null, out result);
    }

    /// <summary>
    /// Returns null when the key is absent. The other Read methods return false or 0 for a missing
    /// key, which cannot be told apart from a stored value; TryReading exists for that case.
    /// </summary>
    public string? ReadString(string key)
    {
        return Platform.AppContext.GetSharedPreferences(AppPreference, FileCreationMode.Private)!.GetString(key, null);
    }

    public bool ReadBoolean(string key)
    {
        return Platform.AppContext.GetSharedPreferences(AppPreference, FileCreationMode.Private)!.GetBoolean(key, false);
    }

    public int ReadInt(string key)
    {
        return Platform.AppContext.GetSharedPreferences(AppPreference, FileCreationMode.Private)!.GetInt(key, 0);
    }

    public long ReadLong(string key)
    {
        return Platform.AppContext.GetSharedPreferences(AppPreference, FileCreationMode.Private)!.GetLong(key, 0);
    }

    public float ReadFloat(string key)
    {
        return Platform.AppContext.GetSharedPreferences(AppPreference, FileCreationMode.Private)!.GetFloat(key, 0);
    }

    public string ReadEncrypted(string key)
    {
        var encrypted = Platform.AppContext.GetSharedPreferences(AppPreference, FileCreationMode.Private)!.GetString(key, null);
        
        // A missing key or an empty stored value gives an empty string without calling Decrypt.
        return string.IsNullOrEmpty(encrypted) 
            ? string.Empty 
            : Crypto.Decrypt(encrypted, PrefEncryptionKey)!;
    }

    /// <summary>
    /// Suppression d'une information par sa clé
    /// </summary>
    /// <param name="key">Clé</param>
    public void Remove(string key)
    {
        var editor = Platform.AppContext.GetSharedPreferences(AppPreference, FileCreationMode.Private)!.Edit();
        editor.Remove(key);
        editor.Commit();
    }

    private static bool TryReading<T>(Func<string, T> readFunc, string key, T defaultValue, out T result)
    {
        // Example: a key stored as false makes TryReadingBoolean return true with result false,
        // while an absent key returns false with the same result.
        if (!Platform.AppContext.GetSharedPreferences(AppPreference, FileCreationMode.Private)!.Contains(key))
        {
            result = defaultValue;
            return false;
        }

        result = readFunc.Invoke(key);
        return true;
    }   
}
