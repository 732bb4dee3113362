using UnityEngine;
using Britero.Core;

namespace Britero
{
    public class Engine : MonoBehaviour
    {
        static public Engine Instance { get; private set; }

        // Use this for initialization
        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            // The shared clock advances once per frame through this component, so it only runs
            // while an Engine exists in the scene.
            Watch.Instance.Update(Time.deltaTime);
        }
    }
}
