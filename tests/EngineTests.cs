using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EngineTests
{
    private class Probe : MonoBehaviour
    {
        public List<string> log = new List<string>();
        private void Awake() { log.Add("Awake"); }
        private void OnEnable() { log.Add("OnEnable"); }
        private IEnumerator Start() { log.Add("Start"); yield return new WaitForSeconds(0.1f); log.Add("after"); }
        private void Update() { if (!log.Contains("Update")) log.Add("Update"); }
        private void OnDestroy() { log.Add("OnDestroy"); }
    }

    [Fact]
    public void LifecycleRunsInUnityOrderWithCoroutines()
    {
        Engine.Reset();
        var probe = new GameObject("p").AddComponent<Probe>();
        Engine.Run(0.2f);
        Object.Destroy(probe.gameObject);
        Engine.Step();
        Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "after", "OnDestroy" }, probe.log);
        Assert.True(probe == null);
    }
}
