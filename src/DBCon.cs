/*
 * Collects the server endpoint addresses and the exact reply strings that ConnectionScript
 * compares login results against, plus a POST helper. PostData sends a form-encoded body through
 * HttpWebRequest's begin/end callbacks. Unless postAsync is set, it then blocks, polling a
 * completion flag and returning connectionTimeOut when the wait expires.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Net;
using System.IO;

public class DBCon : MonoBehaviour
{
    /// <summary>
    /// Base address from which most endpoint constants are built by compile-time concatenation.
    /// </summary>
    private const string url = "http://203.0.113.10/v1/";
    public const string loginWithFacebook = url + "loginWithFacebook.php?";
    public const string registerWithFacebook = url + "registerWithFacebook.php?";
    public const string loginWithUserAndPass = url + "loginWithUserAndPass.php?";
    public const string registerWithUserAndPass = url + "registerWithUserAndPass.php?";
    public const string sendEmail = "http://mailer-host.example/TankFights/sendMail.php";
    public const string addFriend = url + "addFriend.php";
    public const string updateInApp = url + "updateInApp.php?";
    public const string leaderboard = url + "getLeaderboardInfo.php?";
    public const string searchPlayer = url + "searchPlayer.php?";
    public const string acceptFriendRequest = url + "acceptFriendRequest.php";
    public const string updateUserInformations = url + "updateUserInformation.php?";

    /// <summary>
    /// Server replies are compared against these with an exact, case-sensitive match, as in the
    /// switch statements in ConnectionScript.
    /// </summary>
    public const string error = "Error";
    public const string succes = "SUCCES";
    public const string noUser = "NO USER";
    public const string incorectPass = "INCORRECT PASSWORD";
    public const string noRowsAffected = "NO ROWS AFFECTED";
    public const string invalidFacebookId = "INVALID FACEBOOK ID";
    public const string connectionTimeOut = "CONNECTION TIME OUT";
    public const string unableToAddANewUser = "UNABLE TO ADD A NEW USER!";
    public const string noInternetConnection = "NO INTERNET CONNECTION";
    public const string userNameAlreadyExist = "USERNAME ALREADY EXIST!";
    public const string emailAlreadyExist = "EMAIL ALREADY EXIST!";

    /// <summary>
    /// The data argument is written as it is, so it must already be form-encoded. It returns the
    /// response body, or an empty string if reading the response failed. It returns
    /// connectionTimeOut if starting the request threw or the wait expired. With postAsync true it
    /// returns at once, usually empty.
    /// </summary>
    public string PostData(string url, string data, bool postAsync = false)
    {
        string responseString = string.Empty;
        try
        {
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";

            bool isRequestCallComplete = false;

            try
            {
                // Writing the body and reading the response are chained inside callbacks that run
                // off the calling thread.
                request.BeginGetRequestStream(ar =>
                {
                    var stream = request.EndGetRequestStream(ar);
                    using (var streamWriter = new StreamWriter(stream))
                    {
                        streamWriter.Write(data);
                        streamWriter.Flush();
                    }
                    request.BeginGetResponse(a =>
                    {
                        try
                        {
                            var webResponse = request.EndGetResponse(a);

                            var respStream = webResponse.GetResponseStream();

                            using (var streamReader = new StreamReader(respStream))
                            {
                                responseString = streamReader.ReadToEnd();
                                MyDebug.Log("RESPONSE IN POST DATA IS -> " + responseString);
                            }
                            MyDebug.Log("Post data request completed");
                        }
                        catch (System.Exception e)
                        {
                            MyDebug.LogWarning(e.Message);
                        }
                        // The flag is set even after an exception so the waiting loop can end
                        // early; the volatile write pairs with the volatile read below.
                        System.Threading.Volatile.Write(ref isRequestCallComplete, true);
                    }, null);
                }, null);
            }
            catch(System.Exception e)
            {
                MyDebug.LogWarning(e.Message);
				
				return connectionTimeOut;
            }
            
			if(!postAsync)
            {
                // Waits at most 100 × 50 ms, which is about 5 seconds, blocking the calling thread
                // throughout.
                for(int i = 100; !System.Threading.Volatile.Read(ref isRequestCallComplete) && i > 0;--i)
                {
                    System.Threading.Thread.Sleep(50);
                }
            }
			
			if(!postAsync && !isRequestCallComplete)
            {
				return connectionTimeOut;
            }
        }
        catch (System.Exception e)
        {
            // Any other failure is only logged, and the current responseString is returned.
            MyDebug.Log(e.Message);
        }

        MyDebug.Log("Exited from post data");
        return responseString;
    }
}
