/* Stand-in for the PC-Talker screen reader's process: scr speaks only while a process of this name runs. */
#include <unistd.h>

int main(void)
{
	for (;;)
		pause();
}
