/*
 * Serializable data classes. The top-level record holds a show flag, a table version, a URL and
 * image info. The image info holds an app id, a URL and three asset names.
 */
using UnityEngine;

[System.Serializable]
public class FFCPData {
    public int show_on;
	public FFCPData_DataVersion data_version;
    public string xpm_url;
    public FFCPData_ImageInfo xpm_image_info;
}

[System.Serializable]
public class FFCPData_DataVersion {
	public int table_version;
}

[System.Serializable]
public class FFCPData_ImageInfo {
    public int app_id;
    public string url;
    public string icon_name;
    public string front_popup_name;
    public string banner_name;
}
