using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BeamNetworking;
using UnityEngine;
using UnityEngine.UI;
using VRTK;
using Xunit;

public class SessionTests : WorkspaceTest
{
    [Fact]
    public void J11_LocalSessionSpawnsTheUserAtTheSpawnPoint()
    {
        Assert.True(BeamNetwork.OfflineMode);
        Assert.True(BeamNetwork.IsConnected);
        Assert.Equal("MyRoom", BeamNetwork.CurrentRoom.Name);
        Assert.Equal(1, BeamNetwork.LocalPlayer.ActorNumber);
        Assert.Same(BeamNetwork.LocalPlayer, BeamNetwork.MasterClient);

        RelayNetworkPlayer[] players = Object.FindObjectsOfType<RelayNetworkPlayer>();
        Assert.Single(players);
        Assert.True(players[0].beamView.IsMine);
        Vector3 spawn = GameObject.Find("SpawnPoint").transform.position;
        Assert.Equal(spawn, players[0].transform.position);
        Assert.NotNull(VRTK_SDKManager.GetLoadedSDKSetup());
        Assert.Equal(spawn, SDK_PSimInputSimulator.FindInScene().transform.position);
        Assert.Empty(errors);
    }
}
