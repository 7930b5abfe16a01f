/*
 * Writes a config file to disk chunk by chunk as a UnityWebRequest downloads it, without keeping
 * the content in memory. In debug mode the raw bytes go straight to the file. Otherwise each chunk
 * is DES-encrypted and then Base64-encoded on its way to the file, the same layering that
 * DorberioDataManager.LoadExteralData undoes. An MD5 of the raw bytes is built up alongside, and
 * on completion its lowercase hex digest is saved as the config's fingerprint. Cancel closes
 * everything and deletes both the partial file and the fingerprint file.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Security.Cryptography;
using System.IO;

public class ConfigFileDownloadHandler : DownloadHandlerScript
{
    /// <summary>
    /// Counts every received byte, including bytes that arrive after Cancel.
    /// </summary>
    private int received = 0;
    /// <summary>
    /// Stays -1 until ReceiveContentLength runs, and GetProgress reports 0 until then.
    /// </summary>
    private int expected = -1;
    private string configName;
    private FileStream fileStream;
    private CryptoStream base64Stream;
    private CryptoStream crStream;
    private HashAlgorithm hasher;
    private ICryptoTransform desEncryptor;
    private ICryptoTransform base64Transform;
    private string filepath;
    private string fileMd5Path;
    private bool canceled = false;

    public ConfigFileDownloadHandler(byte[] buffer,string configName) : base(buffer)
    {
        this.configName = configName;
        filepath = DorberioDataManager.GetInstance().GetConfigWritePath(configName);
        fileMd5Path = DorberioDataManager.GetInstance().GetConfigWritePath(configName + DorberioDataManager.CONFIG_FINGERPRINT);
        // FileMode.Create truncates any existing file, so constructing the handler already
        // overwrites the stored config.
        fileStream = File.Open(filepath, FileMode.Create);

        if (!PlatformMetaData.Instance.isDebugMode)
        {
            base64Transform = new ToBase64Transform();
            desEncryptor = DorberioDataManager.GetInstance().GetCryptic().CreateEncryptor();
            base64Stream = new CryptoStream(fileStream, base64Transform, CryptoStreamMode.Write);
            // Writes to crStream are encrypted first and then Base64-encoded into the file.
            crStream = new CryptoStream(base64Stream, desEncryptor, CryptoStreamMode.Write);
        }

       
        // The hash covers the raw downloaded bytes, so the fingerprint is the same in debug and
        // encrypted mode.
        hasher = new MD5CryptoServiceProvider();
        hasher.Initialize();
    }
	
	protected override byte[] GetData()
    {
        // Returns null because the content is written only to disk.
        return null;
    }

	
	protected override bool ReceiveData(byte[] data, int dataLength)
    {
        // Returning false makes UnityWebRequest abort the transfer.
        if(data == null || data.Length < 1)
        {
            return false;
        }

        received += dataLength;
        if (!canceled)
        {
            hasher.TransformBlock(data, 0, dataLength, null, 0);
            if (PlatformMetaData.Instance.isDebugMode)
            {
                fileStream.Write(data, 0, dataLength);
            }
            else
            {
                crStream.Write(data, 0, dataLength);
            }
            
        }
        return true;
    }
	
	protected override float GetProgress()
    {
        if (expected < 0)
        {
            return 0;
        }

        // For example, 512 received of 2048 expected gives 0.25.
        return (float)received / expected;
    }
	
	protected override void CompleteContent()
    {
        if (canceled)
        {
            return;
        }
        if (crStream != null)
        {
            // FlushFinalBlock writes the PKCS7-padded last block, and it must pass through Base64
            // before the file closes.
            crStream.FlushFinalBlock();
            crStream.Close();
        }
        if (base64Stream != null)
        {
            base64Stream.Close();
        }
        fileStream.Close();
        hasher.TransformFinalBlock(new byte[0], 0, 0);

        // Each hash byte becomes two lowercase hex digits with the dashes removed, so a 16-byte
        // MD5 gives 32 characters.
        DorberioDataManager.GetInstance().WriteConfigFingerprint(configName, BitConverter.ToString(hasher.Hash).Replace("-", string.Empty).ToLower());
        hasher.Clear();
        if (desEncryptor != null)
        {
            desEncryptor.Dispose();
        }
        if (base64Transform != null)
        {
            base64Transform.Dispose();
        }
    }
	
	protected override void ReceiveContentLength(int contentLength)
    {
        expected = (int)contentLength;
    }

    /// <summary>
    /// After this, ReceiveData still returns true but writes nothing, and CompleteContent returns
    /// without writing a fingerprint.
    /// </summary>
    public void Cancel()
    {
        canceled = true;
        hasher.Clear();
        if (crStream != null)
        {
            crStream.Close();
        }
        if (base64Stream != null)
        {
            base64Stream.Close();
        }
        if (desEncryptor != null)
        {
            desEncryptor.Dispose();
        }
        if (base64Transform != null)
        {
            base64Transform.Dispose();
        }
        fileStream.Close();
        File.Delete(filepath);
        File.Delete(fileMd5Path);

    }
}
