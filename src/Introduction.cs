using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Opening scene before the first story level: the city noise plays for a few seconds, then the
/// main game scene loads.
/// </summary>
public class Introduction : MonoBehaviour
{
  [SerializeField] private GameObject loading_screen;
  [SerializeField] private float duration = 5f;

  void Awake()
  {
     StartCoroutine("Cycle");
  }

  IEnumerator Cycle()
  {
     Singleton<AudioManager>.Instance.PlaySound(Sound.CITY_NOISE);
     yield return new WaitForSeconds(duration);

     SceneManager.LoadSceneAsync("3DMainGame").allowSceneActivation = true;
     loading_screen.SetActive(true);
  }
}
