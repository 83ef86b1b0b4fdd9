/* Stand-in for the two calls the client makes into Windows CE's coredll.dll.
 * Built into libcoredll.so beside YMA.exe, where Mono finds it for "coredll.dll".
 * Each call prints one line naming itself and its arguments on standard error;
 * there is no sound device and keybd_event injects no key (Mono's own TextBox
 * already pastes on Ctrl+V). */
#include <stdio.h>

int sndPlaySound(const char *lpszSoundName, unsigned int fuSound)
{
	fprintf(stderr, "coredll: sndPlaySound(\"%s\", %u)\n", lpszSoundName ? lpszSoundName : "", fuSound);
	return 1;
}

void keybd_event(unsigned char bVk, unsigned char bScan, unsigned int dwFlags, unsigned int dwExtraInfo)
{
	fprintf(stderr, "coredll: keybd_event(0x%02X, %u, 0x%X, %u)\n", bVk, bScan, dwFlags, dwExtraInfo);
}
