/*
 * Windows の comctl32 の代役（stand-in）です。Windows 以外でのみビルドされます。
 * プロジェクトが呼ぶ InitCommonControlsEx だけを持ち、常に FALSE を返します。
 * Mono のウィンドウは SysIPAddress32 クラスを持てないため、これがこの環境での事実であり、
 * コントロールは自身の代替の分岐で動作します。
 */
int InitCommonControlsEx(const void *iccex)
{
    (void)iccex;
    return 0;
}
