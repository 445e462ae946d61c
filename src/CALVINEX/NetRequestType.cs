/*
 * Kinds of network request, with lowercase member names; values run from 0 upward in declaration
 * order.
 */
using UnityEngine;
namespace CALVINEX
{
	public enum NetRequestType
	{
		createuserdata,
		getuserdata,
		updateuserdata,
		checkiapreceipt,
		sendfriendrequest,
		searchfriend,
		addfriend,
		fetchfriendlist,
		removefriend,
		sendGift,
		receievegift,
		getnotice,
		fetchleadboard,
		postorder,
		getbasicuserdatas,
        resetgift,
        getsupporter,
        removefriendrequest,
        updatescore,
	}
}
