/*
 * Sends HTTP GET, PUT and form POST requests as coroutines on this component and logs how each
 * ends. Only a successful GET keeps its body, which is saved to a JSON file named from a UI text
 * field. SendRequest builds the GET address from another UI field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;

public class Request : MonoBehaviour
{
    public Text urlText;
    public Text fileName;
    public void SendGetRequest(string URL)
    {
        StartCoroutine(GetRequest(URL));

    }
    public void SendPutRequest(string URL, byte[] Data)
    {
        StartCoroutine(PutRequest(URL, Data));
    }

    public void SendPostRequest(string URL, string FieldName, string Data)
    {
        StartCoroutine(PostRequest(URL, FieldName, Data));
    }
    IEnumerator GetRequest(string URL)
    {
        
        using (UnityWebRequest request = UnityWebRequest.Get(URL))
        {
            // Suspends the coroutine until the request finishes; the using block then disposes the
            // request, so the response has to be read inside it.
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {                Debug.Log(request.error);
            }
            else
            {
                string t = request.downloadHandler.text;
                WriteData(t);
            }
        }
    }
    IEnumerator PutRequest(string URL, byte[] Data)
    {
        using (UnityWebRequest request = UnityWebRequest.Put(URL, Data))
        {
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log(request.error);
            }
            else
            {
                Debug.Log("Upload Complete");
            }
        }
    }
    IEnumerator PostRequest(string URL, string FieldName, string Data)
    {
        WWWForm form = new WWWForm();
        form.AddField(FieldName, Data);

        using (UnityWebRequest request = UnityWebRequest.Post(URL, form))
        {
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log(request.error);
            }
            else
            {
                Debug.Log("Form Upload");
            }
        }
    }

    public void SendRequest()
    {
        string url = "http://" + urlText.text+":8079/Share";
            SendGetRequest(url);
    }

    private void WriteData(string contents)

    {
        Debug.Log(contents);
        // Writes into a Save folder under the data path. FileMode.Create overwrites any existing
        // file with that name, and the stream throws if the folder does not exist.
        using (FileStream fs = new FileStream(Application.dataPath + "/Save/" + fileName.text + ".json", FileMode.Create))
        using (StreamWriter writer = new StreamWriter(fs))
        {
            
            writer.Write(contents);
            
        }
    }

}
