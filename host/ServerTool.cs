// The server admin tool's scene (SWServerToolController): start it with --scene ServerTool.
using UnityEngine;

static partial class Scenes
{
	static void BuildServerTool()
	{
		Camera();
		SWServerToolController tool = Build.Add<SWServerToolController>(Build.Obj("ServerTool", null));
		tool.serverAdress = SWProjectSettings.TNet_serverAddress;
		tool.serverPort = SWProjectSettings.TNet_serverConnectPort;
		tool.ConnectServer.onClick.AddListener(tool.ConnectToServer);
		tool.RefreshSeverInfo.onClick.AddListener(tool.RefreshServerList);
		tool.GetPlayerList.onClick.AddListener(tool.GetPlayerListFromServer);
	}
}
