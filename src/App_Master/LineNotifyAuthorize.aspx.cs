/*
 * Sends a signed-in user to LINE Notify's OAuth authorize page. On the first load, Page_Load reads
 * the login ID and return URL from the query string and packs the ID into a small JSON object. It
 * encrypts that object with aesEncryptBase64 and passes the URL-encoded result as the OAuth state
 * parameter. A missing ID, or an exception while building the redirect, sends the browser back to
 * HQ_LineNotify.aspx with a message in State. aesDecryptBase64 can reverse the encryption because
 * both methods derive the same key and IV from the passphrase.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.IO;

public class LineNotifyAuthorize : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    private const Int32 CONST_SUCCEED = 0;
    private const Int32 CONST_FAILURE = 1;

    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected DevExpress.Web.ASPxEditors.ASPxTextBox ASPxTextBox1;
    protected DevExpress.Web.ASPxEditors.ASPxTextBox ASPxTextBox2;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }

    /// <summary>
    /// Returns the PageAddr appSetting, or null when that key is absent from configuration.
    /// </summary>
    public string getPageAddr(Page page)
    {
        return System.Web.Configuration.WebConfigurationManager.AppSettings["PageAddr"];
    }

    public string getPageTitle(Page page)
    {
        return System.Web.Configuration.WebConfigurationManager.AppSettings["PageTitle"];
    }

    /// <summary>
    /// Turns null into an empty string and trims anything else, so "  ab " becomes "ab".
    /// </summary>
    public string ISDBNULLT(object oData)
    {
        if (oData == null)
            return "";
        else
            return oData.ToString().Trim();
    }

    /// <summary>
    /// Returns the Base64 ciphertext, or an empty string when any step throws, after showing the
    /// exception message.
    /// </summary>
    public static string aesEncryptBase64(string SourceStr, string CryptoKey)
    {
        string Data = "";

        try
        {
            AesCryptoServiceProvider AES = new AesCryptoServiceProvider();
            MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
            SHA256CryptoServiceProvider SHA256 = new SHA256CryptoServiceProvider();
            //將AES金鑰進行SHA256雜湊,並回傳Byte陣列;Key 為32Byte
            byte[] byteAESKey = SHA256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(CryptoKey));
            //將金鑰進行MD5雜湊,並回傳Byte陣列; IV 為 16 Byte
            byte[] byteIV = MD5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(CryptoKey));

            //金鑰
            AES.Key = byteAESKey;
            //初始化向量
            AES.IV = byteIV;
            //將資料由字串轉換為Byte陣列
            byte[] inputByteArray = System.Text.Encoding.UTF8.GetBytes(SourceStr);

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                // With the default CBC mode and PKCS7 padding the output is whole 16-byte blocks:
                // a 20-byte input pads to 32 bytes, which Base64 writes as 44 characters.
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, AES.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    csEncrypt.Write(inputByteArray, 0, inputByteArray.Length);
                    // FlushFinalBlock writes the padded last block into msEncrypt; reading the
                    // stream before this call would miss that block.
                    csEncrypt.FlushFinalBlock();

                    //輸出字串轉Base64字串
                    Data = Convert.ToBase64String(msEncrypt.ToArray());
                }
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }

        //回傳加密後的文字
        return Data;
    }

    /// <summary>
    /// Expects Base64 produced by aesEncryptBase64 with the same CryptoKey; bad Base64 or data that
    /// fails to decrypt throws inside the try, so the caller then gets an empty string.
    /// </summary>
    public static string aesDecryptBase64(string SourceStr, string CryptoKey)
    {
        string Data = "";

        try
        {
            AesCryptoServiceProvider AES = new AesCryptoServiceProvider();
            MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
            SHA256CryptoServiceProvider SHA256 = new SHA256CryptoServiceProvider();
            //將AES金鑰進行SHA256雜湊,並回傳Byte陣列;Key 為32Byte
            byte[] byteAESKey = SHA256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(CryptoKey));
            //將金鑰進行MD5雜湊,並回傳Byte陣列; IV 為 16 Byte
            byte[] byteIV = MD5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(CryptoKey));

            //金鑰
            AES.Key = byteAESKey;
            //初始化向量
            AES.IV = byteIV;
            byte[] inputByteArray = Convert.FromBase64String(SourceStr);

            using (MemoryStream msDecrypt = new MemoryStream())
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, AES.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    csDecrypt.Write(inputByteArray, 0, inputByteArray.Length);
                    // The last block is decrypted and its padding stripped only here, so msDecrypt
                    // holds the complete plaintext only after this call.
                    csDecrypt.FlushFinalBlock();

                    Data = System.Text.Encoding.UTF8.GetString(msDecrypt.ToArray());
                }
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }

        //回傳解密後的文字
        return Data;
    }

    /// <summary>
    /// Runs only on the first request, not on postbacks.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            //抬頭
            Page.Title = getPageTitle(this);

            string strLoginID = Request.QueryString["ID"];
            string strURL = Request.QueryString["URL"];

            // Without an ID there is nothing to put in the state, so the user is sent back with an
            // error message in State.
            if (String.IsNullOrEmpty(strLoginID))
            {
                Response.Redirect(String.Format("HQ_LineNotify.aspx?Sel=HQ_LineNotify.aspx&State={0}", "您登入的帳號發生錯誤。"));
                return;
            }

            // The state JSON carries id, client_id and type "A"; the ID is inserted exactly as it
            // arrived in the query string.
            string JsonStr = "{";
            JsonStr = JsonStr + "\"id\":\"" + strLoginID + "\",";
            JsonStr = JsonStr + "\"client_id\":\"" + "YOUR_LINE_NOTIFY_CLIENT_ID" + "\",";
            JsonStr = JsonStr + "\"type\":\"" + "A" + "\"}";
            try
            {
                // aesEncryptBase64 catches its own errors and returns an empty string, so a
                // failure there still leads to a redirect with an empty state.
                string EncryptStr = aesEncryptBase64(JsonStr, "YOUR_AES_KEY");

                string RequestURL = "https://notify-bot.line.me/oauth/authorize?";
                RequestURL = RequestURL + "response_type=code";
                RequestURL = RequestURL + "&client_id=" + "YOUR_LINE_NOTIFY_CLIENT_ID";
                RequestURL = RequestURL + "&redirect_uri=" + strURL;
                RequestURL = RequestURL + "&scope=notify";
                // Base64 can contain '+', '/' and '=', which must be URL-encoded to survive as a
                // query value.
                RequestURL = RequestURL + "&state=" + HttpUtility.UrlEncode(EncryptStr);

                 // Passing false leaves the response running instead of raising
                 // ThreadAbortException, which the catch below would otherwise receive.
                 Response.Redirect(RequestURL, false);
            }
            catch(Exception ex)
            {
                // The State message carries the full exception text, including its stack trace.
                Response.Redirect(String.Format("HQ_LineNotify.aspx?Sel=HQ_LineNotify.aspx&State={0}",String.Format("加密失敗({0})", ex.ToString())));
            }
        }
    }
}
