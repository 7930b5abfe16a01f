/*
 * Defines string event names for startup, resource download, config update, login, role creation
 * and social account milestones. The class holds only constants, so callers pass the values as
 * plain strings.
 */
using UnityEngine;

public class SDKEvent
{
	public const string ENTER_GAME_ID ="enter_game_id";
	public const string FINISH_PLAY_VIDEO ="finish_play_video";
	public const string SDK_INIT_END ="sdk_init_end";
	public const string FINISH_DOWN_RES ="finish_down_res";
	public const string FINISH_SYNC_RES ="finish_sync_res";
	
	public const string LOGIN_SUCCESS ="login_success";
	public const string START_UPDATE_CONFIG ="start_update_config";
	public const string FINISH_UPDATE_CONFIG ="finish_update_config";
	
	public const string START_AB_DOWN ="start_special_ab_down";
	public const string FINISH_AB_DOWN ="finish_special_ab_down";
	
	public const string ENTER_CREATE_USER ="enter_create_user";
	public const string ENTER_GAME ="enter_game_success";
	public const string PLAYER_START_GAME = "player_start_game";
	
	public const string FACEBOOK_LOGIN = "facebook_login";
	public const string FACEBOOK_FIRST_BIND = "facebook_first_bind";
	public const string FACEBOOK_LOGOOUT = "facebook_logout";
}
