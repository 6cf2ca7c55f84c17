/*
 * Shows a loading bar that starts empty, waits one second, then loads scene index 1 asynchronously
 * and sets the bar fill to the load progress at the end of each frame until progress reaches 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class LoadingScreen : MonoBehaviour
{
    [SerializeField]
    private Image _fillBar;
    // Start is called before the first frame update
    void Start()
    {
        _fillBar.fillAmount = 0f;
        StartCoroutine(StartDelayLoading());
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    IEnumerator StartDelayLoading()
    {
        yield return new WaitForSeconds(1);
        StartCoroutine(LoadAsyncScene());
    }

    IEnumerator LoadAsyncScene()
    {
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(1);
        while (asyncOperation.progress < 1)
        {
            _fillBar.fillAmount = asyncOperation.progress;
            yield return new WaitForEndOfFrame();
        }
    }
}
