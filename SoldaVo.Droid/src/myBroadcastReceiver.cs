/*
 * A broadcast receiver that reads the COMMAND, RESULT_CODE and RESULT_MESSAGE string extras of
 * each intent and joins whichever are present into one bulleted text.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

using Symbol.XamarinEMDK;            // EMDK namespace
using Symbol.XamarinEMDK.Barcode;    // Barcode namespace

namespace SoldaVo.Droid
{
    /// <summary>
    /// The attribute makes the build list this receiver in the Android manifest as enabled.
    /// </summary>
    [Android.Content.BroadcastReceiver(Enabled = true)]
    public class myBroadcastReceiver : Android.Content.BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {

            string strResult = "";

            //  get Action info from intent

            string strCommand = intent.GetStringExtra("COMMAND");
            // GetStringExtra gives null when the intent lacks that extra, which the checks below
            // rely on.
            string strResultCode = intent.GetStringExtra("RESULT_CODE");
            string strResultMessage = intent.GetStringExtra("RESULT_MESSAGE");

            //  "Trace" out some of this info
            if (strCommand != null)
            {
                strResult = strResult + "\n* " + strCommand;
            }

            // Each part is added only if its extra exists, so an intent with just RESULT_CODE "0"
            // yields "\n* ResultCode= 0".
            if (strResultCode != null)
            {
                strResult = strResult + "\n* ResultCode= " + strResultCode;
            }

            if (strResultMessage != null)
            {
                // Unlike the other two parts, the message line ends with a space and a newline.
                strResult = strResult + "\n* Message= " + strResultMessage + " \n";
            }
        }
    }
}
