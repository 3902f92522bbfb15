/*
 * Connects the game to the AnySDK in-app purchase plugin. Start fetches the SDK's purchase
 * singleton and registers this object so that purchase results come back as a string to
 * IAPExternalCall. payForProduct fills a product dictionary with the logged-in player's ID, name
 * and level and starts a payment. On success, IAPExternalCall reads the product ID from the result
 * JSON and fires "payItem" with the order ID. It then reports the price from the buy table to
 * statistics. Every other result code is ignored.
 */
using anysdk;
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public class AnySDKPayPlugin : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to whichever instance woke most recently.
    /// </summary>
    public static AnySDKPayPlugin instance;
    /// <summary>
    /// Assigned in Start; both payForProduct and IAPExternalCall use it, so they rely on Start
    /// having run.
    /// </summary>
    private AnySDKIAP _instance;
    /// <summary>
    /// Price and item ID of the latest request; payForProduct writes them, and no other shown code
    /// reads them.
    /// </summary>
    private float tempPrice;
    private uint tempItemID;
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        _instance = AnySDKIAP.getInstance();
        // The SDK gets this component plus the method name, which is how a private method can
        // receive results.
        _instance.setListener(this, "IAPExternalCall");
    }

    void IAPExternalCall(string msg)
    {
        int code;
        string payMsg;
        Debug.Log("**********IAPExternalCall(" + msg + ")");
        // The message must hold a numeric "code" entry. Convert.ToInt32 throws on non-numeric
        // text, and the indexer throws when the key is absent.
        Dictionary<string, string> result = AnySDKUtil.stringToDictionary(msg);
        code = Convert.ToInt32(result["code"]);
        switch (code)
        {
            case (int)AnySDKEnum.IAP_RESULT_SUCCESS:
                string orderId = _instance.getOrderId(_instance.getPluginId()[0]);
                // The "msg" entry carries JSON; it is handled only when it is an object with a
                // string "productId".
                JsonData jsonData = JsonMapper.ToObject(result["msg"]);
                if (jsonData.IsObject)
                {
                    var imapData = jsonData.ValueAsObject();                    
                    Dictionary<string, JsonData> data = (Dictionary<string, JsonData>)imapData;

					if (data.ContainsKey("productId")) {
						JsonData productIdData;
						data.TryGetValue ("productId", out productIdData);
						if (productIdData.IsString) {
							string productId = (string)productIdData;
							// The product ID arrives as text, e.g. "1003", and becomes 1003u for
							// the event and the table lookup.
							uint intProductId = Convert.ToUInt32 (productId);
							Debug.Log ("======IAPExternalCall(" + orderId + "),prodectID:" + productId);
							KBEngine.Event.fireIn ("payItem", orderId, intProductId);

                            //统计充值
                            Dictionary<int, object> dic = TableDataManager.instance.getTableData("ResDataBuyTable");
                            double money = 0;
                            // A product missing from ResDataBuyTable is still reported, with money
                            // left at 0.
                            if (dic.ContainsKey ((int)intProductId)) {
                                resDataBuyInfo info = (resDataBuyInfo)dic [(int)intProductId];
                                money = info.price;
                            }
                            // Channel code 1 is used unless the configured channel type is
                            // GooglePlayer, which sends 21.
                            int channel = 1;
                            if (GlobalConfig.instance.channelType == GameChannelType.GooglePlayer) {
                                channel = 21;
                            }
                           StatisticsManager.Instance.Pay (money, channel, intProductId.ToString (), 1, 1.0f);
						}
					}
                    
                }
                break;
            // These results fall through with no action, so failure, cancel, network error,
            // timeout and request codes produce no feedback here.
            case (int)AnySDKEnum.IAP_RESULT_FAIL:
                break;
            case (int)AnySDKEnum.IAP_RESULT_CANCEL:
                break;
            case (int)AnySDKEnum.IAP_RESULT_NETWORK_ERROR:
                break;
            case (int)AnySDKEnum.IAP_RESULT_TIME_OUT:
                break;
            case (int)AnySDKEnum.IAP_RESULT_REQUEST:
                break;
            default:
                break;
        }
    }

    void Update()
    {
    }

    // 测试获取订单id
    private void getOrderId()
    {
        // Asks with an empty plugin ID and only logs the answer.
        string orderId = _instance.getOrderId(string.Empty);
        Debug.Log("AnySDK@ getOrder id " + orderId);
    }

    public void payForProduct (float productPrice, int productID, string productName, string extInfo)
    {
		// With no player entity the request is dropped silently.
		var player = KBEngine.KBEngineApp.app.player ();
		if (player == null) {
			return;
		}
		// The casts throw if the "level" or "name" properties hold other types.
		uint level = (uint)player.getDefinedPropterty ("level");
		string name = (string)player.getDefinedPropterty ("name");
		int  id = player.id;

        Debug.Log("********call pay:productPrice" + productPrice + ", prodictID:" + productID + ", productName:" + productName);
        Dictionary<string, string> productInfo = new Dictionary<string, string>();
        productInfo["Product_Price"] = productPrice.ToString();
        productInfo["Product_Id"] = productID.ToString();
        productInfo["Product_Name"] = productName;
        // Server, count and balance are fixed strings, so every request is for one item on server
        // "1".
        productInfo["Server_Id"] = "1";
        productInfo["Product_Count"] = "1";
        productInfo["Role_Id"] = id.ToString();
        productInfo["Role_Name"] = name;
        productInfo["Role_Grade"] = level.ToString();  
        productInfo["Role_Balance"] = "0"; 
        productInfo["EXT"] = extInfo; 
        tempPrice = productPrice;
        tempItemID = (uint)productID;
        // The pay state is reset just before each new payment request.
        _instance.resetPayState();
        _instance.payForProduct (productInfo, string.Empty);
    }
}
