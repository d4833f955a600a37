/*
 * Contract for fetching a string by key, with extra string arguments passed as params.
 */
using UnityEngine;

public interface IOTManager
{
    string GetOT(string key,params string[] args);
}
